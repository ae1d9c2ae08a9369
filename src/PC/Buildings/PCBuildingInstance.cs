using System.Collections.Generic;
using PC.Logistics;
using UnityEngine;
using VM;
using Zenject;

namespace PC.Buildings
{
    /// <summary>
    /// A building on the map, maybe under construction; every one made is registered.
    /// </summary>
    public class PCBuildingInstance : VMSerializableScriptableObject
    {
        public static readonly List<PCBuildingInstance> Instances = new List<PCBuildingInstance>();

        [Inject] private PCBuildingManager BuildingManager;
        [Inject] private PCResourceDepositManager ResourceDepositManager;
        [Inject] private PCExecutorsManager ExecutorsManager;

        public PCBuilding Building;
        public PCLogisticPoint LogisticPoint;

        /// <summary>
        /// Null once built.
        /// </summary>
        public PCConstructionProductionCycleCommand Construction;
        public PCResourceDepositInstance DepositInstance;
        public PCBuildingFunctionModuleImmigrationHandler ImmigrationHandler;

        public static void ClearStatics() => Instances.Clear();

        private void OnEnable() => Instances.Add(this);

        public void Place(PCBuilding building, int x, int y, bool underConstruction)
        {
            (Building, LogisticPoint) = (building, new PCLogisticPoint { X = x, Y = y });
            if (building.Asset.Data.Deposit)
            {
                DepositInstance = ResourceDepositManager.CreateDeposit(building.Asset.Data.Deposit, this);
            }

            if (underConstruction)
            {
                Construction = GenericFactory.Create<PCConstructionProductionCycleCommand>(this);
                (Construction.BuildingInstance, Construction.TicksLeft) = (this, building.Asset.Data.ConstructionTicks);
                Construction.Executor = ExecutorsManager.Execute(Construction);
            }

            AddFunctions();
        }

        /// <summary>
        /// The function of that type, or null; none works before the building is built.
        /// </summary>
        public T GetFunctionInstanceByType<T>() where T : class => !Construction && ImmigrationHandler is T function ? function : null;

        public PCBuilding GetUpgradeBuilding() => BuildingManager.GetBuilding(Building.Asset.Data.Upgrade);

        /// <summary>
        /// Turns the building into the target at once; no target is refused with a warning.
        /// </summary>
        public void UpgradeImmediate(PCBuilding target)
        {
            if (!target)
            {
                Debug.LogWarning(Building.GetAssetID() + " has no upgrade");
                return;
            }

            Debug.Log(Building.GetAssetID() + " upgraded to " + target.GetAssetID());
            Building = target;
            AddFunctions();
        }

        public void OnTick(bool instantConstruction)
        {
            if (Construction)
            {
                Construction.OnTick(instantConstruction);
            }
            else if (ImmigrationHandler)
            {
                ImmigrationHandler.OnTick();
            }
        }

        private void AddFunctions()
        {
            if (Building.Asset.Data.SearchTicks > 0 && !ImmigrationHandler)
            {
                ImmigrationHandler = GenericFactory.Create<PCBuildingFunctionModuleImmigrationHandler>(this);
                ImmigrationHandler.Initialize(this);
            }
        }
    }

    /// <summary>
    /// What is built on a tile.
    /// </summary>
    public class PCStructure
    {
        public PCStructure(PCBuildingInstance buildingInstance) => BuildingInstance = buildingInstance;

        public PCBuildingInstance BuildingInstance { get; }

        /// <summary>
        /// The resources the structure holds, as a pile or a ruin does; null for others.
        /// </summary>
        public PCResourceDepositInstance GetResourceDepositInstance() => BuildingInstance.DepositInstance;

        /// <summary>
        /// The construction under way, else null.
        /// </summary>
        public ScriptableObject GetStructureContent() => BuildingInstance.Construction;
    }
}
