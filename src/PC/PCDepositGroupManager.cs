/*
 * A deposit-group manager and its state, both without members, creatable as an asset.
 */
using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCDepositGroupManager", fileName = "PCDepositGroupManager")]
	public class PCDepositGroupManager : PCManagerWithState<PCDepositGroupManagerState>
	{
	}

	public class PCDepositGroupManagerState : VMSerializableScriptableObject
	{
	}
}
