/*
 * Declares a moddable manager asset and its state type, both empty beyond what their bases give.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Traits
{
    [CreateAssetMenu(menuName = "PC/PCTraitsManager", fileName = "PCTraitsManager")]
    public class PCTraitsManager : PCManagerWithState<PCTraitsManagerState>, IModableManager
    {
    }

    public class PCTraitsManagerState : VMSerializableScriptableObject
    {
    }
}
