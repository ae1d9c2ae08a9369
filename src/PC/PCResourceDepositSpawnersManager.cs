using PC.Mods;
using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCResourceDepositSpawnersManager", fileName = "PCResourceDepositSpawnersManager")]
	public class PCResourceDepositSpawnersManager : PCManagerWithState<PCResourceDepositSpawnersManagerState>, IModableManager
	{
	}

	public class PCResourceDepositSpawnersManagerState : VMSerializableScriptableObject
	{
	}
}
