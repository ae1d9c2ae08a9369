using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VM
{
    /// <summary>
    /// The assets a save can refer to: every loaded ScriptableObject whose name is the Resources
    /// path it loads back from. The checksums go into the save meta to notice a changed set.
    /// </summary>
    [CreateAssetMenu(menuName = "VM/SerializationAssetDatabase", fileName = "VMSerializationAssetDatabase")]
    public class VMSerializationAssetDatabase : ScriptableObject
    {
        /// <summary>
        /// SHA1 (hex) of the sorted asset paths.
        /// </summary>
        public string TotalChecksum
        {
            get
            {
                using (SHA1 sha1 = SHA1.Create())
                {
                    byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(string.Join("\n", GetAssetPaths())));
                    return string.Concat(hash.Select(b => b.ToString("x2")));
                }
            }
        }

        public string QuantityChecksum => GetAssetPaths().Length.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Whether the object is the one Resources.Load gives for its name.
        /// </summary>
        internal static bool IsAsset(Object obj)
        {
            if (!obj || obj.name.IsNullOrEmpty())
            {
                return false;
            }

            try
            {
                return ReferenceEquals(Resources.Load<Object>(obj.name), obj);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string[] GetAssetPaths()
        {
            return Resources.FindObjectsOfTypeAll<ScriptableObject>().Where(IsAsset).Select(o => o.name)
                .Distinct().OrderBy(path => path, StringComparer.Ordinal).ToArray();
        }
    }
}
