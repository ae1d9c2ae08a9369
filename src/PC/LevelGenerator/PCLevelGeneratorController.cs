using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace PC.LevelGenerator
{
    /// <summary>
    /// The generated map's terrain: on waking it copies each section's map square from the loaded
    /// map-square scenes, in section order.
    /// </summary>
    public class PCLevelGeneratorController : MonoBehaviour
    {
        [Inject] private PCLevelGeneratorManager LevelGeneratorManager;

        private void Awake()
        {
            var placed = new List<string>();
            foreach (var section in LevelGeneratorManager.LevelGeneratorLoader.TerrainSections.Where(s => s.MapSquareAsset))
            {
                PCMapSquareController square = PCLevelGeneratorLoader.GetMapSquareControllerFromScene(SceneManager.GetSceneByName(section.MapSquareAsset.Data.ID));
                if (square)
                {
                    Instantiate(square.gameObject, transform).SetActive(true);
                    placed.Add(section.MapSquareAsset.Data.ID);
                }
            }

            Debug.Log("PCLevelGeneratorController: map squares [" + string.Join(", ", placed) + "]");
        }
    }

    /// <summary>
    /// The content of a map-square scene, kept inactive as the template the generated map copies.
    /// </summary>
    public class PCMapSquareController : MonoBehaviour
    {
        public void Deactivate() => gameObject.SetActive(false);
    }

    /// <summary>
    /// Marks a map made of hand-placed map squares.
    /// </summary>
    public class PCMapSquaresController : MonoBehaviour
    {
    }
}
