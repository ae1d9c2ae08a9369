using PC.Mods;
using UnityEngine;
using VM;

namespace PC.TechTree
{
    [CreateAssetMenu(menuName = "PC/PCTechTreeManager", fileName = "PCTechTreeManager")]
    public class PCTechTreeManager : PCManagerWithState<PCTechTreeManagerState>, IModableManager
    {
    }

    public class PCTechTreeManagerState : VMSerializableScriptableObject
    {
    }
}
