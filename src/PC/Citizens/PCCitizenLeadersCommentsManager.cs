using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Citizens
{
    [CreateAssetMenu(menuName = "PC/Citizens/PCCitizenLeadersCommentsManager", fileName = "PCCitizenLeadersCommentsManager")]
    public class PCCitizenLeadersCommentsManager : PCManagerWithState<PCCitizenLeadersCommentsManagerState>, IModableManager
    {
    }

    public class PCCitizenLeadersCommentsManagerState : VMSerializableScriptableObject
    {
    }
}
