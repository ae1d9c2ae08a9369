using PC.Buildings;
using PC.Logistics;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	/// <summary>
	/// The construction of a building: a tick of work at a time until none is left.
	/// </summary>
	public class PCConstructionProductionCycleCommand : VMSerializableScriptableObject
	{
		[Inject] private PCExecutorsManager ExecutorsManager;

		public PCBuildingInstance BuildingInstance;
		public int TicksLeft;
		public PCLogisticRequestExecutor Executor;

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
			ExecutorsManager.Finish(Executor);
			Debug.Log(BuildingInstance.Building.GetAssetID() + " was built");
		}
	}
}
