using System;
using UnityEngine;

namespace VM
{
    /// <summary>
    /// The save/load service: Saving is true while a save is in progress. Save and Load run the save
    /// and load commands for callers without a game manager.
    /// </summary>
    [CreateAssetMenu(menuName = "VM/SerializationManager", fileName = "VMSerializationManager")]
    public class VMSerializationManager : VMSerializableScriptableObject
    {
        public bool Saving { get; set; }

        /// <summary>
        /// Saves every root under saveName; onSaved runs once the data is serialized.
        /// </summary>
        public void Save(string saveName, ESaveType saveType, Action onSaved)
        {
            var command = GenericFactory.Create<VMGameSaveCommand>(this);
            command.Run(saveName, onSaved, () => Release(command), null,
                new[] { (command.Settings.MetaKeyCreationDate, DateTime.Now.Ticks.ToString()) });
        }

        /// <summary>
        /// Loads Settings.LoadFile into the fresh roots, then calls onLoaded.
        /// </summary>
        public void Load(Action onLoaded)
        {
            var command = GenericFactory.Create<VMGameLoadCommand>(this);
            command.Run(command.Settings.RelativePathLoadFile, () =>
            {
                Release(command);
                onLoaded?.Invoke();
            }, null);
        }

        private static void Release(VMSerializableScriptableObject command)
        {
            command.SetParent(null);
            command.SetInternalDestroy();
            DestroyImmediate(command);
        }
    }
}
