using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCFormulaManager", fileName = "PCFormulaManager")]
	public class PCFormulaManager : PCManagerWithState<PCFormulaManagerState>
	{
	}

	public class PCFormulaManagerState : VMSerializableScriptableObject
	{
	}
}
