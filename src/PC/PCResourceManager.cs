using PC.Mods;
using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCResourceManager", fileName = "PCResourceManager")]
	public class PCResourceManager : PCManagerWithState<PCResourceManagerState>, IModableManager
	{
		/// <summary>
		/// Re-subscribes the resource handlers after a load; there are none yet.
		/// </summary>
		public virtual void RebindEvents()
		{
		}
	}

	public class PCResourceManagerState : VMSerializableScriptableObject
	{
	}
}
