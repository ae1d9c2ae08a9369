using PC.Mods;
using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCBuildingManager", fileName = "PCBuildingManager")]
	public class PCBuildingManager : PCManagerWithState<PCBuildingManagerState>, IModableManager
	{
	}

	public class PCBuildingManagerState : VMSerializableScriptableObject
	{
	}
}
