using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace VM
{
    /// <summary>
    /// Where saves live (persistentDataPath/SaveFolder/name + FileExtension), the meta keys, and the
    /// save chosen for loading.
    /// </summary>
    [CreateAssetMenu(menuName = "VM/SaveLoadSettings", fileName = "VMSaveLoadSettings")]
    public class VMSaveLoadSettings : ScriptableObject
    {
        public string SaveFolder = "Saves";
        public string FileExtension = ".json";

        public string MetaKeyCreationDate = "CreationDate";
        public string MetaKeyGameID = "GameID";
        public string MetaKeyAutosave = "Autosave";
        public string MetaKeyQuicksave = "Quicksave";
        public string TotalChecksum = "TotalChecksum";
        public string QuantityChecksum = "QuantityChecksum";
        public string MetaKeyTerrainScene = "TerrainScene";
        public string MetaKeyMapScreenshot = "MapScreenshot";
        public string Mods = "Mods";
        public string CreatedFromRevisionNumber = "CreatedFromRevisionNumber";
        public string RevisionNumber = "RevisionNumber";
        public string CurrentGameplayBounds = "CurrentGameplayBounds";
        public string MetaKeyLevelGeneratorRulesetID = "LevelGeneratorRulesetID";
        public string MetaKeyLevelGeneratorSeed = "LevelGeneratorSeed";
        public string MetaKeyLevelGeneratorMapSquares = "LevelGeneratorMapSquares";

        /// <summary>
        /// The bare save name to load (runtime only).
        /// </summary>
        public string LoadFile { get; set; }

        /// <summary>
        /// LoadFile's path relative to persistentDataPath, or null without a LoadFile.
        /// </summary>
        public string RelativePathLoadFile => LoadFile == null ? null : GetRelativePath(LoadFile);

        /// <summary>
        /// The stopwatch time the next formatted delta is measured from.
        /// </summary>
        public static TimeSpan LastElapsedMilliseconds { get; set; }

        /// <summary>
        /// "total ms (+delta ms)" since the last call, then moves the mark.
        /// </summary>
        public static string GetFormattedElapsedTime(Stopwatch watch)
        {
            if (watch == null)
            {
                return "";
            }

            TimeSpan elapsed = watch.Elapsed;
            TimeSpan delta = elapsed - LastElapsedMilliseconds;
            LastElapsedMilliseconds = elapsed;
            return $"{elapsed.TotalMilliseconds:F0} ms (+{delta.TotalMilliseconds:F0} ms)";
        }

        internal string GetRelativePath(string fileName)
        {
            return Path.Combine(SaveFolder, fileName + FileExtension);
        }
    }
}
