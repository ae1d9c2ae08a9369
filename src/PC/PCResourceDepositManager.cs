using PC.Mods;
using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCResourceDepositManager", fileName = "PCResourceDepositManager")]
	public class PCResourceDepositManager : PCManagerWithState<PCResourceDepositManagerState>, IModableManager
	{
	}

	public class PCResourceDepositManagerState : VMSerializableScriptableObject
	{
	}
}
