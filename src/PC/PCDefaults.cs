using System;
using System.Collections.Generic;
using PC.Mods;
using UnityEngine;

namespace PC
{
	/// <summary>
	/// Default settings of a game: the tick rate, the day length and the size of generated maps.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/Defaults", fileName = "PCDefaults")]
	public class PCDefaults : ScriptableObject, IModableManager
	{
		/// <summary>
		/// Seconds of game time per tick.
		/// </summary>
		public float BaseTickFrequency = 0.5f;
		public int TicksPerDay = 24;

		/// <summary>
		/// Tiles per side of a generated map.
		/// </summary>
		public Vector2Int MapSquaresSize = new Vector2Int(64, 64);

		/// <summary>
		/// The quality level the first run starts with.
		/// </summary>
		public int RecommendedQualityLevel = 2;

		/// <summary>
		/// Size ranges (max exclusive) of groups of immigrants and travelers.
		/// </summary>
		public List<Vector2Int> ImmigrantsGroupsSizes = new List<Vector2Int>();

		public PCDataDefaultsTuple Data;
	}

	[Serializable]
	public class PCDataDefaultsTuple
	{
		public int MaxTribesInCommunity;
	}
}
