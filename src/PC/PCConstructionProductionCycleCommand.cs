using PC.Buildings;
using UnityEngine;
using VM;

namespace PC
{
	/// <summary>
	/// The construction of a building: a tick of work at a time until none is left.
	/// </summary>
	public class PCConstructionProductionCycleCommand : VMSerializableScriptableObject
	{
		public PCBuildingInstance BuildingInstance;
		public int TicksLeft;

		/// <summary>
		/// Instant construction does the work at once.
		/// </summary>
		public void OnTick(bool instantConstruction)
		{
			if (instantConstruction || --TicksLeft <= 0)
			{
				InstantlyFinishBuilding();
			}
		}

		public void InstantlyFinishBuilding()
		{
			TicksLeft = 0;
			BuildingInstance.Construction = null;
			Debug.Log(BuildingInstance.Building.GetAssetID() + " was built");
		}
	}
}
