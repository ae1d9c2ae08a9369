using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Citizens.Needs
{
    [CreateAssetMenu(menuName = "PC/Citizens/NeedsDataManager", fileName = "PCCitizenNeedsDataManager")]
    public class PCCitizenNeedsDataManager : PCManagerWithState<PCCitizenNeedsDataManagerState>, IModableManager
    {
    }

    public class PCCitizenNeedsDataManagerState : VMSerializableScriptableObject
    {
        /// <summary>
        /// Rebuilds what the loaded needs refer to; there are no needs yet.
        /// </summary>
        public virtual void OnGameLoaded()
        {
        }
    }
}
