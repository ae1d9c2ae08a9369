using System.Collections.Generic;
using VM;

namespace PC.Citizens
{
    /// <summary>
    /// A tribe of citizens.
    /// </summary>
    public class PCCitizenTribe : VMSerializableScriptableObject
    {
        /// <summary>
        /// The IDs of the citizens of every tribe, for lookups across tribes.
        /// </summary>
        public static readonly HashSet<string> CitizensList = new HashSet<string>();

        public static void ClearCitizensList() => CitizensList.Clear();

        public PCCitizenTribeAsset Asset;
    }

    public enum EIdeologyType
    {
        NewWorld,
        OldWorld,
        Autocracy,
        Liberty,
    }

    public enum EIdeologyCombinationType
    {
        NewWorld_Authoritarianism,
        NewWorld_Libertarianism,
        OldWorld_Authoritarianism,
        OldWorld_Libertarianism,
    }
}
