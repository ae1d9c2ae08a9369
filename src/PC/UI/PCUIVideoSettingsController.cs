using UnityEngine;

namespace PC.UI
{
    public static class PCUIVideoSettingsController
    {
        private const string QualityLevelKey = "VideoSettings_QualityLevel";

        /// <summary>
        /// On the first run, before any video setting is saved, applies and saves the recommended ones.
        /// </summary>
        public static void SetRecommendedSettingsIf1StRun(PCDefaults defaults)
        {
            if (!PlayerPrefs.HasKey(QualityLevelKey))
            {
                QualitySettings.SetQualityLevel(defaults.RecommendedQualityLevel);
                PlayerPrefs.SetInt(QualityLevelKey, defaults.RecommendedQualityLevel);
                Debug.Log("Recommended video settings applied");
            }
        }
    }
}
