using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Zenject;
using Debug = UnityEngine.Debug;

namespace VM
{
    /// <summary>
    /// Writes the meta pairs and every root of the provider to persistentDataPath/SaveFolder/name.
    /// </summary>
    public class VMGameSaveCommand : VMSaveLoadCommandAbstract
    {
        [Inject] private VMSerializationManager SerializationManager;
        [Inject] private VMSerializationController Controller;
        [Inject] private ISerializableRootsProvider RootsProvider;

        /// <summary>
        /// Sets Saving, serializes at once and calls onSaved, writes the file one frame later and
        /// calls onSavedToFile, then clears Saving. The save becomes Settings.LoadFile. On failure
        /// the error is logged, Saving is cleared and no further callback runs.
        /// </summary>
        public void Run(string saveName, Action onSaved, Action onSavedToFile, Stopwatch watch, (string id, string value)[] saveMetaValues = null)
        {
            SerializationManager.Saving = true;
            Settings.LoadFile = saveName;
            string fullPath, json;

            try
            {
                fullPath = GetFullPath(Settings.RelativePathLoadFile);
                var meta = new Dictionary<string, string>();
                foreach ((string id, string value) in saveMetaValues ?? Array.Empty<(string, string)>())
                {
                    if (id != null)
                    {
                        meta[id] = value;
                    }
                }

                json = VMSaveSerializer.Write(meta, RootsProvider.GetRoots());
            }
            catch (Exception e)
            {
                Debug.LogError("VMGameSaveCommand: can't serialize [" + saveName + "]: " + e);
                SerializationManager.Saving = false;
                return;
            }

            onSaved?.Invoke();
            Controller.StartCoroutine(WriteFile(fullPath, json, onSavedToFile));
        }

        private IEnumerator WriteFile(string fullPath, string json, Action onSavedToFile)
        {
            yield return null;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                string temporaryPath = fullPath + ".tmp";
                File.WriteAllText(temporaryPath, json);
                File.Move(temporaryPath, fullPath, true);
            }
            catch (Exception e)
            {
                Debug.LogError("VMGameSaveCommand: can't write [" + fullPath + "]: " + e.Message);
                SerializationManager.Saving = false;
                yield break;
            }

            onSavedToFile?.Invoke();
            SerializationManager.Saving = false;
        }
    }
}
