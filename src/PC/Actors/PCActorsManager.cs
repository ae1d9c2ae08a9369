/*
 * Declares the actors manager, an asset that implements IModableManager, and its empty state type.
 */
using PC.Mods;
using UnityEngine;
using VM;

namespace PC.Actors
{
    [CreateAssetMenu(menuName = "PC/PCActorsManager", fileName = "PCActorsManager")]
    public class PCActorsManager : PCManagerWithState<PCActorsManagerState>, IModableManager
    {
    }

    public class PCActorsManagerState : VMSerializableScriptableObject
    {
    }
}
