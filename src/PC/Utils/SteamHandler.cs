using Steamworks;
using UnityEngine;

namespace PC.Utils
{
    /// <summary>
    /// Starts and stops the Steam client API.
    /// </summary>
    public static class SteamHandler
    {
        public static void InitializeClient()
        {
            if (SteamAPI.Init())
            {
                Debug.Log("Steam client initialized");
            }
        }

        public static void ShutdownClient() => SteamAPI.Shutdown();
    }
}
