/*
 * Declares a moddable manager and its state type; neither adds members of its own, so all
 * behaviour comes from their base classes.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Citizens
{
    [CreateAssetMenu(menuName = "PC/Citizens/PCCitizenTribePresetDetailsManager", fileName = "PCCitizenTribePresetDetailsManager")]
    public class PCCitizenTribePresetDetailsManager : PCManagerWithState<PCCitizenTribePresetDetailsManagerState>, IModableManager
    {
    }

    public class PCCitizenTribePresetDetailsManagerState : VMSerializableScriptableObject
    {
    }
}
