using UnityEngine;

namespace PC
{
	/// <summary>
	/// A kind of building: its data.
	/// </summary>
	[CreateAssetMenu(menuName = "PC/Buildings/Building", fileName = "PCBuildingAsset")]
	public class PCBuildingAsset : ScriptableObject
	{
		public PCBuildingData Data;
	}
}
