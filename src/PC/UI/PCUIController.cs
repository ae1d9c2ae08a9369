/*
 * Toggles the HUD object and exposes the debug tribe table view. That view builds a text table of
 * the active tribes with one row per tribe. The row holds either one value for the tribe or a
 * value against every other tribe, with "-" where a tribe meets itself. GetCell computes each
 * entry from the tribe's citizens, the relation manager or the clusters, depending on the table
 * kind. The finished table is also written to the Unity log.
 */
using System.Collections.Generic;
using System.Linq;
using PC.Citizens;
using PC.ViewModels;
using TMPro;
using UnityEngine;
using Zenject;
using static PC.UI.ETribeDebugStatisticTable;

namespace PC.UI
{
    /// <summary>
    /// Order matters here. ShowTribeTableView treats Population and the range from
    /// TotalCommonCitizens through IdleCount as per-tribe tables, and all other kinds as
    /// tribe-against-tribe matrices.
    /// </summary>
    public enum ETribeDebugStatisticTable
    {
        Population,
        CommonCitizens,
        TotalCommonCitizens,
        SickCount,
        IdleCount,
        Relations,
        RelationsChanges,
        RelationsDestinations,
        RelationsBrackets,
        RelationsDestinationBrackets,
        ExtractionCollaboration,
    }

    /// <summary>
    /// The game's UI: the HUD, which can be hidden with the keyboard still working, and the debug tables.
    /// </summary>
    public class PCUIController : MonoBehaviour
    {
        [SerializeField] private GameObject Hud;
        [field: SerializeField] public PCDebugTribeDynamicTableView DebugTribeDynamicTableView { get; private set; }

        public void ToggleUiWithKeyboardInputsEnabled() => Hud.SetActive(!Hud.activeSelf);
    }

    /// <summary>
    /// A table of the active tribes: a value per tribe, or per tribe toward each other one. Idle
    /// citizens live in no cluster; tribes collaborate in extraction in each cluster they share.
    /// </summary>
    public class PCDebugTribeDynamicTableView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI TableText;
        [SerializeField] private PCTribeRelationsDetailsViewModel RelationDetails;
        [Inject] private PCCitizenManager CitizenManager;
        [Inject] private PCClusterManager ClusterManager;

        public void ShowTribeTableView(ETribeDebugStatisticTable table)
        {
            List<PCCitizenTribe> tribes = CitizenManager.GetActiveTribes();
            // && binds tighter than ||, so this is Population or any kind from TotalCommonCitizens
            // to IdleCount. CommonCitizens falls outside both and is shown as a matrix.
            bool perTribe = table == Population || table >= TotalCommonCitizens && table <= IdleCount;
            // A matrix gets a header row of tribe ids, each padded left to 10 characters, after a
            // blank 10-character corner. Per-tribe tables get no header.
            IEnumerable<string> header = perTribe ? new string[0] : new[] { "".PadRight(10) + string.Concat(tribes.Select(tribe => tribe.GetId().PadLeft(10))) };
            // The table kind's name comes first, then each row starts with the tribe id padded
            // right to 10. With tribes A and B, the matrix row for A holds "-" and then A's cell
            // against B, each right-aligned in 10 characters.
            TableText.text = string.Join("\n", header.Prepend(table.ToString()).Concat(tribes.Select(row => row.GetId().PadRight(10) + string.Concat(perTribe
                ? new[] { GetCell(table, row, null, tribes).PadLeft(10) }
                : tribes.Select(column => (row == column ? "-" : GetCell(table, row, column, tribes)).PadLeft(10))))));
            Debug.Log(TableText.text);
        }

        private string GetCell(ETribeDebugStatisticTable table, PCCitizenTribe tribe, PCCitizenTribe other, List<PCCitizenTribe> tribes)
        {
            // A cluster id counts as shared with a tribe only when it is not null and at least one
            // of that tribe's citizens is in it, so idle citizens never count.
            bool Shared(string clusterId, PCCitizenTribe with) => clusterId != null && with.Citizens.Any(c => c.ClusterId == clusterId);
            // The relation is fetched before the switch for every kind, with other set to null on
            // per-tribe tables.
            PCCitizenTribeRelation relation = CitizenManager.RelationManager.GetRelation(tribe, other);
            switch (table)
            {
                case Population: return tribe.Citizens.Count.ToString();
                // Counts this tribe's citizens whose cluster also holds a citizen of the column
                // tribe.
                case CommonCitizens: return tribe.Citizens.Count(c => Shared(c.ClusterId, other)).ToString();
                // Counts the citizens that share a cluster with at least one other active tribe;
                // each citizen is counted once, however many tribes share with it.
                case TotalCommonCitizens: return tribe.Citizens.Count(c => tribes.Any(t => t != tribe && Shared(c.ClusterId, t))).ToString();
                case SickCount: return tribe.Citizens.Count(c => c.CitizenDiseaseManager.IsSick()).ToString();
                case IdleCount: return tribe.Citizens.Count(c => c.ClusterId == null).ToString();
                case Relations: return relation.Value.ToString("0.#");
                // The three format sections give "+1.5" for 1.5, "-0.3" for -0.3 and "0" for zero.
                case RelationsChanges: return relation.Change.ToString("+0.#;-0.#;0");
                case RelationsDestinations: return relation.Destination.ToString("0.#");
                // Fills the shared view model with this relation and reads its text back, so
                // afterwards the view model holds the last cell's relation.
                case RelationsBrackets: RelationDetails.Set(relation); return RelationDetails.RelationValue;
                case RelationsDestinationBrackets: return PCCitizenTribeRelation.GetBracket(relation.Destination);
                // Only ExtractionCollaboration reaches this case: it counts the clusters where
                // both tribes have citizens.
                default: return ClusterManager.GetClusters().Count(cluster => Shared(cluster.Id, tribe) && Shared(cluster.Id, other)).ToString();
            }
        }
    }
}
