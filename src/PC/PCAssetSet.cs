using System.Collections.Generic;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// A data asset listing the assets of one kind.
	/// </summary>
	public abstract class PCAssetSet<T> : ScriptableObject where T : ScriptableObject
	{
		[SerializeField] private List<T> Assets = new List<T>();

		public List<T> GetAssets() => Assets;
	}
}
