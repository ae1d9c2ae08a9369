using TMPro;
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
        private TextMeshProUGUI DebugInfo;

        /// <summary>
        /// The saved master volume (0 to 1) is the listener's; with no mixer there are no other groups.
        /// </summary>
        public void LoadAllGroupsVolumesFromUserPrefs() => AudioListener.volume = PlayerPrefs.GetFloat("Volume_Master", 1f);

        /// <summary>
        /// Sets and keeps the master volume, 0 to 1.
        /// </summary>
        public void SetVolumeForCategoryInNormalisedValue(float value)
        {
            AudioListener.volume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("Volume_Master", AudioListener.volume);
        }

        /// <summary>
        /// Shows or hides an overlay with the master volume and whether the game's sounds play.
        /// </summary>
        public void ToggleDebugInfo()
        {
            if (!DebugInfo)
            {
                DebugInfo = new GameObject("AudioDebugInfo").AddComponent<TextMeshProUGUI>();
                DebugInfo.transform.SetParent(transform, false);
                DebugInfo.gameObject.SetActive(false);
            }

            DebugInfo.gameObject.SetActive(!DebugInfo.gameObject.activeSelf);
        }

        private void LateUpdate()
        {
            if (DebugInfo && DebugInfo.gameObject.activeSelf)
            {
                DebugInfo.text = $"Master volume {AudioListener.volume:0.##}, game sounds {(SoundSystem && SoundSystem.activeSelf ? "on" : "off")}";
            }
        }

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
