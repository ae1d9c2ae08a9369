/*
 * A conditional-keys manager and its state, both without members; the attribute makes the manager
 * an asset.
 */
using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCConditionalKeysManager", fileName = "PCConditionalKeysManager")]
	public class PCConditionalKeysManager : PCManagerWithState<PCConditionalKeysManagerState>
	{
	}

	public class PCConditionalKeysManagerState : VMSerializableScriptableObject
	{
	}
}
