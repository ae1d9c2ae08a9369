using UnityEngine;
using VM;

namespace PC.Logistics
{
    /// <summary>
    /// Carries out a construction request until the building is built.
    /// </summary>
    public class PCLogisticRequestExecutor : VMSerializableScriptableObject
    {
        /// <summary>
        /// While on, an executor logs its request when destroyed.
        /// </summary>
        public static bool DESTROY_LOG;

        public PCConstructionProductionCycleCommand Construction;

        public string GetRequest()
        {
            PCLogisticPoint point = Construction.BuildingInstance.LogisticPoint;
            return $"Construction of {Construction.BuildingInstance.Building.GetAssetID()} at ({point.X}, {point.Y}): {Construction.TicksLeft} ticks left";
        }

        public override void OnDestroy()
        {
            if (DESTROY_LOG)
            {
                Debug.Log("Executor destroyed: " + GetRequest());
            }

            base.OnDestroy();
        }
    }
}
