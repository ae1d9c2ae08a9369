/*
 * Every frame it rewrites the text with either the executors manager's debug string or a per-tribe
 * summary of sick citizens. The mode is fixed when the component wakes.
 */
using System.Linq;
using PC.Citizens;
using TMPro;
using UnityEngine;
using Zenject;

namespace PC.Logistics
{
    /// <summary>
    /// The citizens debug layout: the requests being executed, or the sick citizens of each tribe.
    /// </summary>
    public class PCGameDebugLogisticRequestsController : MonoBehaviour
    {
        public enum CitizensDebugUIMode
        {
            Logistics,
            Diseases,
        }

        /// <summary>
        /// This field is static and shared by every instance, so a change reaches only controllers
        /// that wake afterwards.
        /// </summary>
        public static CitizensDebugUIMode Mode;

        [SerializeField] private TextMeshProUGUI ListText;
        private CitizensDebugUIMode ShownMode;
        [Inject] private PCExecutorsManager ExecutorsManager;
        [Inject] private PCCitizenManager CitizenManager;

        private void Awake() => ShownMode = Mode;

        private void Update()
        {
            // With two of a tribe's five citizens sick, that tribe adds a line such as "T: 2 sick
            // of 5", followed by the two disease statuses.
            ListText.text = ShownMode == CitizensDebugUIMode.Logistics
                ? ExecutorsManager.DebugExecutedRequests()
                : "Diseases" + string.Concat(CitizenManager.GetActiveTribes().Select(t => $"\n{t.GetId()}: {t.Citizens.Count(c => c.CitizenDiseaseManager.IsSick())} sick of {t.Citizens.Count}" +
                    string.Concat(t.Citizens.Where(c => c.CitizenDiseaseManager.IsSick()).Select(c => " " + c.CitizenDiseaseManager.DiseaseStatus))));
        }
    }
}
