using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PC.LevelGenerator
{
    /// <summary>
    /// Chooses the map squares of a generated map's sections and keeps the map-square scenes loaded
    /// while the map is built from them.
    /// </summary>
    public class PCLevelGeneratorLoader
    {
        public class SectionData
        {
            public PCMapSquareAsset MapSquareAsset;
        }

        public static HashSet<Scene> LoadedMapSquareScenes { get; set; }

        private readonly PCLevelGeneratorManager Manager;

        public PCLevelGeneratorLoader(PCLevelGeneratorManager manager)
        {
            Manager = manager;
        }

        public List<SectionData> TerrainSections { get; private set; } = new List<SectionData>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStaticFieldsOnGameStart()
        {
            LoadedMapSquareScenes = null;
        }

        /// <summary>
        /// The ruleset's map squares shuffled by the base seed; the first SectionsCount make the
        /// sections, so the same seed always gives the same map.
        /// </summary>
        public void GenerateTerrainSections()
        {
            PCMapRulesetAsset ruleset = Manager.CurrentMapRulesetAsset;
            var random = new System.Random(Manager.CurrentBaseSeed);
            TerrainSections = ruleset
                ? ruleset.MapSquares.OrderBy(_ => random.Next()).Take(ruleset.SectionsCount).Select(s => new SectionData { MapSquareAsset = s }).ToList()
                : new List<SectionData>();
        }

        public void PrepareTerrainSectionsFromLoad(List<SectionData> sections)
        {
            TerrainSections = sections;
        }

        public static void UnloadLoadedMapSquareScenes()
        {
            foreach (Scene scene in LoadedMapSquareScenes ?? new HashSet<Scene>())
            {
                if (scene.isLoaded)
                {
                    SceneManager.UnloadSceneAsync(scene.name);
                }
            }

            LoadedMapSquareScenes = null;
        }

        public static PCMapSquareController GetMapSquareControllerFromScene(Scene scene) =>
            scene.GetRootGameObjects().Select(g => g.GetComponentInChildren<PCMapSquareController>(true)).FirstOrDefault(c => c);
    }
}
