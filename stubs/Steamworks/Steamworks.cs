// Stand-in for Steamworks.NET (platform, not rebuilt): the client is always there with one local user; achievements are kept in a file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.StandIn;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>Always succeeds: the client is running.</summary>
        public static bool Init() => true;

        public static void Shutdown()
        {
        }
    }

    public static class SteamUserStats
    {
        private static HashSet<string> Unlocked;

        static SteamUserStats()
        {
            Engine.ResetHooks += () => Unlocked = null;
        }

        private static string FilePath => Path.Combine(Application.persistentDataPath, "steam_achievements.json");

        private static HashSet<string> Achievements => Unlocked ??= File.Exists(FilePath)
            ? new HashSet<string>(JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(FilePath)) ?? new List<string>())
            : new HashSet<string>();

        public static bool SetAchievement(string name)
        {
            Achievements.Add(name);
            return StoreStats();
        }

        public static bool ClearAchievement(string name)
        {
            Achievements.Remove(name);
            return StoreStats();
        }

        /// <summary>Resets the stats; with <paramref name="bAchievementsToo"/> every achievement is cleared too.</summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo)
            {
                Achievements.Clear();
            }

            return StoreStats();
        }

        /// <summary>Writes the unlocked achievements to the user's file.</summary>
        public static bool StoreStats()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Achievements.OrderBy(a => a).ToList(), Formatting.Indented));
            return true;
        }
    }
}
