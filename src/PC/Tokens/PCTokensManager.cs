/*
 * Declares a moddable manager asset and its state type, both empty beyond what their bases give.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Tokens
{
    [CreateAssetMenu(menuName = "PC/PCTokensManager", fileName = "PCTokensManager")]
    public class PCTokensManager : PCManagerWithState<PCTokensManagerState>, IModableManager
    {
    }

    public class PCTokensManagerState : VMSerializableScriptableObject
    {
    }
}
