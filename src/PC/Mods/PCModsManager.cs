using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VM;

namespace PC.Mods
{
    /// <summary>
    /// The mods installed under persistentDataPath/Mods, the ones chosen for the next game and the
    /// ones active; saves list the active mods by name.
    /// </summary>
    [CreateAssetMenu(menuName = "PC/Mods/ModsManager", fileName = "PCModsManager")]
    public class PCModsManager : PCManagerWithState<PCModsManagerState>
    {
        public class ModData
        {
            public string Name;
        }

        private const char Separator = ';';

        public static PCModsManager Instance { get; private set; }

        public List<ModData> ActiveMods { get; private set; } = new List<ModData>();
        private readonly List<ModData> ModsToActivate = new List<ModData>();

        private void OnEnable()
        {
            Instance = this;
        }

        public void ActivateMods()
        {
            ActiveMods = new List<ModData>(ModsToActivate);
            Debug.Log("Active mods: [" + GenerateModsSaveData() + "]");
        }

        public string GenerateModsSaveData() => string.Join(Separator, ActiveMods.Select(m => m.Name));

        /// <summary>
        /// Activates the installed mods a save lists; null or empty activates none.
        /// </summary>
        public void LoadModsFromSaveData(string data)
        {
            ActiveMods = ParseNames(data).Where(IsInstalled).Select(name => new ModData { Name = name }).ToList();
        }

        /// <summary>
        /// Whether every mod the save's meta lists is installed; a save without the key needs none.
        /// </summary>
        public bool AreSaveModsAvailable(string saveName)
        {
            var readMetaCommand = GenericFactory.Create<VMReadMetaCommand>();
            VMSerializationSaveDataMeta meta = readMetaCommand.Run(readMetaCommand.Settings.GetRelativePath(saveName));
            string mods = null;
            meta?.Meta.TryGetValue(readMetaCommand.Settings.Mods, out mods);
            DestroyImmediate(readMetaCommand);
            return ParseNames(mods).All(IsInstalled);
        }

        private static IEnumerable<string> ParseNames(string data) => (data ?? "").Split(Separator).Where(name => name.Length > 0);

        private static bool IsInstalled(string name) => Directory.Exists(Path.Combine(Application.persistentDataPath, "Mods", name));
    }

    public class PCModsManagerState : VMSerializableScriptableObject
    {
    }
}
