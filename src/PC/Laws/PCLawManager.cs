using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Laws
{
    [CreateAssetMenu(menuName = "PC/PCLawManager", fileName = "PCLawManager")]
    public class PCLawManager : PCManagerWithState<PCLawManagerState>, IModableManager
    {
    }

    public class PCLawManagerState : VMSerializableScriptableObject
    {
    }
}
