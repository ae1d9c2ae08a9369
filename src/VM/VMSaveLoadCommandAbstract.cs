using System.IO;
using UnityEngine;
using Zenject;

namespace VM
{
    /// <summary>
    /// Base of the save and load commands: the shared settings and the save file paths.
    /// </summary>
    public abstract class VMSaveLoadCommandAbstract : VMSerializableScriptableObject
    {
        [Inject] public VMSaveLoadSettings Settings { get; private set; }

        /// <summary>
        /// Whether the save with this bare name exists.
        /// </summary>
        public static bool IsFileExist(VMSaveLoadSettings settings, string fileName)
        {
            return !fileName.IsNullOrEmpty() && File.Exists(GetFullPath(settings.GetRelativePath(fileName)));
        }

        protected static string GetFullPath(string relativePath)
        {
            return Path.Combine(Application.persistentDataPath, relativePath);
        }
    }
}
