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
            public string Description;

            /// <summary>
            /// The Steam Workshop item and its preview; 0 and null for a mod installed by hand.
            /// </summary>
            public Sprite Icon;
            public ulong SteamId;
        }

        private const char Separator = ';';
        private const string DescriptionFile = "description.txt";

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

        /// <summary>
        /// The installed mods: a folder each, with a plain description file.
        /// </summary>
        public List<ModData> ListMods() => Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Mods")).GetDirectories().OrderBy(mod => mod.Name).Select(mod => new ModData
        {
            Name = mod.Name,
            Description = mod.GetFiles(DescriptionFile).Select(file => File.ReadAllText(file.FullName).Trim()).FirstOrDefault() ?? "",
        }).ToList();

        public bool IsModSetToActivate(string name) => ModsToActivate.Any(m => m.Name == name);

        public void SetModToActivate(string name, ulong steamId, string description)
        {
            if (!IsModSetToActivate(name))
            {
                ModsToActivate.Add(new ModData { Name = name, SteamId = steamId, Description = description });
            }
        }

        public void RemoveModToActivate(string name) => ModsToActivate.RemoveAll(m => m.Name == name);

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
