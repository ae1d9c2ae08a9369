/*
 * Tracks live request executors. Execute wraps a construction in a new executor and lists it;
 * Finish unlists and destroys it. The debug string reports the count, then one request per line.
 */
using System.Collections.Generic;
using System.Linq;
using PC.Logistics;
using VM;

namespace PC
{
	/// <summary>
	/// The executors carrying out the game's requests: a construction under way is one.
	/// </summary>
	public class PCExecutorsManager : VMSerializableScriptableObject
	{
		public List<PCLogisticRequestExecutor> Executors = new List<PCLogisticRequestExecutor>();

		public PCLogisticRequestExecutor Execute(PCConstructionProductionCycleCommand construction)
		{
			PCLogisticRequestExecutor executor = GenericFactory.Create<PCLogisticRequestExecutor>(this);
			executor.Construction = construction;
			Executors.Add(executor);
			return executor;
		}

		public void Finish(PCLogisticRequestExecutor executor)
		{
			Executors.Remove(executor);
			// Unity defers Destroy to the end of the frame, so the executor's OnDestroy logging
			// runs after this returns.
			Destroy(executor);
		}

		public string DebugExecutedRequests() => "Executed requests: " + Executors.Count + string.Concat(Executors.Select(e => "\n" + e.GetRequest()));
	}
}
