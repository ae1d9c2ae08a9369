using System.Collections.Generic;
using System.Linq;
using PC.Citizens;
using UnityEngine;
using VM;
using Zenject;

namespace PC
{
	[CreateAssetMenu(menuName = "PC/PCClusterManager", fileName = "PCClusterManager")]
	public class PCClusterManager : PCManagerWithState<PCClusterManagerState>
	{
		[Inject] private PCCitizenManager CitizenManager;
		[SerializeField] private int ClustersCount;

		/// <summary>
		/// Drops the disposed game's state; GetState is null until the next pre-initialization.
		/// </summary>
		public void Reset() => State = null;

		public List<PCCluster> GetClusters() => State.Clusters;

		public override void Initialize()
		{
			for (int i = 1; i <= ClustersCount; i++)
			{
				State.Clusters.Add(GenericFactory.Create<PCCluster>(State));
				State.Clusters.Last().name = State.Clusters.Last().Id = "Cluster" + i;
			}

			AssignCitizens(CitizenManager.GetTribes().SelectMany(tribe => tribe.Citizens));
		}

		/// <summary>
		/// Each citizen goes to the cluster with the fewest citizens.
		/// </summary>
		public void AssignCitizens(IEnumerable<PCCitizen> citizens)
		{
			foreach (PCCitizen citizen in citizens)
			{
				citizen.ClusterId = State.Clusters.OrderBy(cluster => cluster.ClusterCitizenManager.Citizens.Count()).First().Id;
			}
		}
	}

	public class PCClusterManagerState : VMSerializableScriptableObject
	{
		public List<PCCluster> Clusters = new List<PCCluster>();
	}

	/// <summary>
	/// Citizens of any tribes living together.
	/// </summary>
	public class PCCluster : VMSerializableScriptableObject
	{
		[Inject] internal PCCitizenManager CitizenManager;

		public string Id;

		/// <summary>
		/// While on, the disease spreads to a healthy citizen a day.
		/// </summary>
		public bool Epidemic;

		public ClusterCitizens ClusterCitizenManager => new ClusterCitizens { Cluster = this };
		public ClusterDisease ClusterDiseaseManager => new ClusterDisease { Cluster = this };

		public abstract class ClusterPart
		{
			internal PCCluster Cluster;

			private protected List<(PCCitizenTribe Tribe, PCCitizen Citizen)> Members() => Cluster.CitizenManager.GetTribes()
				.SelectMany(tribe => tribe.Citizens.Where(c => c.ClusterId == Cluster.Id).Select(c => (tribe, c))).ToList();
		}

		public class ClusterCitizens : ClusterPart
		{
			public IEnumerable<PCCitizen> Citizens => Members().Select(member => member.Citizen);

			public ClusterCrime ClusterCrimeManager => new ClusterCrime { Cluster = Cluster };

			public void AddCitizens(IEnumerable<PCCitizen> citizens)
			{
				foreach (PCCitizen citizen in citizens)
				{
					citizen.ClusterId = Cluster.Id;
				}
			}
		}

		public class ClusterCrime : ClusterPart
		{
			/// <summary>
			/// The crime risk is the mean unrest of the citizens' tribes.
			/// </summary>
			public string DEBUG_CrimeInfo() => $"{Cluster.Id}: {Members().Count} citizens, crime risk {Members().Select(m => m.Tribe.Unrest).DefaultIfEmpty().Average():0.#}";
		}

		public class ClusterDisease : ClusterPart
		{
			public void DEBUG_EndEpidemic() => Cluster.Epidemic = false;

			/// <summary>
			/// An epidemic breaks out when a third of the citizens are sick.
			/// </summary>
			public void OnDayPassed()
			{
				List<PCCitizenDiseaseManager> diseases = Members().Select(m => m.Citizen.CitizenDiseaseManager).ToList();
				if (!Cluster.Epidemic && diseases.Count > 0 && diseases.Count(d => d.IsSick()) * 3 >= diseases.Count)
				{
					Cluster.Epidemic = true;
					Debug.Log("An epidemic broke out in " + Cluster.Id);
				}

				PCCitizenDiseaseManager healthy = diseases.Where(d => !d.IsSick() && !d.Immune).GetRandomElement();
				if (Cluster.Epidemic && healthy != null)
				{
					healthy.DiseaseStatus = 1;
				}
			}
		}
	}
}
