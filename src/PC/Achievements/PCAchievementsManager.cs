/*
 * Unlocks Steam achievements only after SetActive(true); until then each unlock request is just
 * logged and skipped. Clearing one achievement stores the stats at once. ClearAll resets every
 * stat, achievements included.
 */
using Steamworks;
using UnityEngine;

namespace PC.Achievements
{
    /// <summary>
    /// Unlocks Steam achievements while the game allows them.
    /// </summary>
    public class PCAchievementsManager : MonoBehaviour
    {
        /// <summary>
        /// Starts false, so every unlock is refused until SetActive(true) is called.
        /// </summary>
        private bool Active;

        public void SetActive(bool active) => Active = active;

        public void UnlockAchievement(string id)
        {
            if (!Active)
            {
                Debug.Log("Achievements are locked, [" + id + "] stays locked");
                return;
            }

            SteamUserStats.SetAchievement(id);
            Debug.Log("Achievement unlocked: " + id);
        }

        public void ClearAll()
        {
            SteamUserStats.ResetAllStats(true);
            Debug.Log("All achievements cleared");
        }

        public void ClearAchievement(string id)
        {
            SteamUserStats.ClearAchievement(id);
            SteamUserStats.StoreStats();
            Debug.Log("Achievement cleared: " + id);
        }
    }
}
