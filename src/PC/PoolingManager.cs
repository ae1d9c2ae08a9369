using System.Collections.Generic;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// Pools of inactive objects by prefab name, emptied for every game.
	/// </summary>
	public static class PoolingManager
	{
		public static readonly Dictionary<string, Stack<GameObject>> Pools = new Dictionary<string, Stack<GameObject>>();

		public static void Initialize()
		{
			foreach (Stack<GameObject> pool in Pools.Values)
			{
				foreach (GameObject pooled in pool)
				{
					Object.Destroy(pooled);
				}
			}

			Pools.Clear();
		}
	}
}
