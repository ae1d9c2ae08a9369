using PC.Buildings;
using UnityEngine;
using VM;

namespace PC
{
	public interface IPCBuildingFunctionModuleImmigrationHandlerProvider
	{
		PCBuildingFunctionModuleImmigrationHandler GetImmigrationHandlerModule();
	}

	/// <summary>
	/// A radio's immigration, on the game's ticks: it searches the air for the group the request asks
	/// for (a defined wave, any march, any entry), then the group marches to the city, or enters at
	/// once for an entry. A found wave returns the request to any march.
	/// </summary>
	public class PCBuildingFunctionModuleImmigrationHandler : VMSerializableScriptableObject, IPCBuildingFunctionModuleImmigrationHandlerProvider
	{
		public enum ERequest
		{
			AnyMarch,
			AnyEntry,
			DefinedWave,
		}

		public PCBuildingInstance BuildingInstance;
		public ERequest Request;
		public int WaveId;
		public int SearchTicksLeft;
		public string MarchingGroup;

		/// <summary>
		/// Above 0 while a group marches.
		/// </summary>
		public int MarchTicksLeft;

		private PCBuildingData Data => BuildingInstance.Building.Asset.Data;

		public PCBuildingFunctionModuleImmigrationHandler GetImmigrationHandlerModule() => this;

		public void Initialize(PCBuildingInstance buildingInstance)
		{
			BuildingInstance = buildingInstance;
			SearchTicksLeft = Data.SearchTicks;
		}

		public void OnTick()
		{
			if (MarchTicksLeft > 0)
			{
				if (--MarchTicksLeft == 0)
				{
					Arrive();
				}
			}
			else if (--SearchTicksLeft <= 0)
			{
				FinishSearch();
			}
		}

		public void CONSOLE_SkipSearchTime()
		{
			if (MarchTicksLeft == 0)
			{
				FinishSearch();
			}
		}

		public void CONSOLE_SkipMarchTime()
		{
			if (MarchTicksLeft > 0)
			{
				Arrive();
			}
		}

		public void CONSOLE_RequestDefinedWave(int waveId) => (Request, WaveId) = (ERequest.DefinedWave, waveId);

		public void CONSOLE_RequestAnyMarch() => Request = ERequest.AnyMarch;

		public void CONSOLE_RequestAnyEntry() => Request = ERequest.AnyEntry;

		private void FinishSearch()
		{
			string group = Request == ERequest.DefinedWave ? "Wave " + WaveId : "Immigrants";
			SearchTicksLeft = Data.SearchTicks;
			if (Request == ERequest.AnyEntry)
			{
				Debug.Log(group + " entered the city");
				return;
			}

			Debug.Log(group + " found by the radio march to the city");
			(Request, MarchingGroup, MarchTicksLeft) = (ERequest.AnyMarch, group, Data.MarchTicks);
		}

		private void Arrive()
		{
			Debug.Log(MarchingGroup + " arrived in the city");
			MarchTicksLeft = 0;
		}
	}
}
