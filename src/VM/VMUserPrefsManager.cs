using UnityEngine;

namespace VM
{
    /// <summary>
    /// User preferences kept in PlayerPrefs; a missing key reads as false.
    /// </summary>
    public static class VMUserPrefsManager
    {
        public static bool GetValue(string key)
        {
            return PlayerPrefs.GetInt(key, 0) != 0;
        }

        public static void SetValue(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
