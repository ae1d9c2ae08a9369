using UnityEngine;

namespace PC.Audio
{
    /// <summary>
    /// The game's sound system: launched when a game starts, silenced for the loading screen,
    /// removed when the game is disposed.
    /// </summary>
    public class PCAudioManager : MonoBehaviour
    {
        private GameObject SoundSystem;

        /// <summary>
        /// The saved master volume (0 to 1) is the listener's; with no mixer there are no other groups.
        /// </summary>
        public void LoadAllGroupsVolumesFromUserPrefs() => AudioListener.volume = PlayerPrefs.GetFloat("Volume_Master", 1f);

        public void LaunchAudio()
        {
            if (!SoundSystem)
            {
                SoundSystem = new GameObject("GameSoundSystem") { tag = "SoundSystem" };
                DontDestroyOnLoad(SoundSystem);
            }

            SoundSystem.SetActive(true);
        }

        public void PrepareForLoadingScreen()
        {
            if (SoundSystem)
            {
                SoundSystem.SetActive(false);
            }
        }

        public void Dispose() => Destroy(SoundSystem);
    }
}
