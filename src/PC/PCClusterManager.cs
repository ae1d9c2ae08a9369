using UnityEngine;
using VM;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCClusterManager", fileName = "PCClusterManager")]
	public class PCClusterManager : PCManagerWithState<PCClusterManagerState>
	{
		/// <summary>
		/// Drops the disposed game's state; GetState is null until the next pre-initialization.
		/// </summary>
		public void Reset() => State = null;
	}

	public class PCClusterManagerState : VMSerializableScriptableObject
	{
	}
}
