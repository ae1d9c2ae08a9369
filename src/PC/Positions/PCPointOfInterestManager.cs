/*
 * A stateful manager asset whose state type has no fields, so PreInitialize creates an empty state
 * root for each game.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Positions
{
    [CreateAssetMenu(menuName = "PC/PCPointOfInterestManager", fileName = "PCPointOfInterestManager")]
    public class PCPointOfInterestManager : PCManagerWithState<PCPointOfInterestManagerState>, IModableManager
    {
    }

    public class PCPointOfInterestManagerState : VMSerializableScriptableObject
    {
    }
}
