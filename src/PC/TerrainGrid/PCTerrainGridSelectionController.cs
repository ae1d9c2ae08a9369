using PC.PCInput;
using UnityEngine;
using Zenject;

namespace PC.TerrainGrid
{
    /// <summary>
    /// The selected tile: the select action picks the tile under the pointer.
    /// </summary>
    public class PCTerrainGridSelectionController : MonoBehaviour
    {
        [Inject] private IInputManager InputManager;

        private PCTerrainGridTile SelectedTile;

        /// <summary>
        /// Whether a structure is selected.
        /// </summary>
        public bool IsBuildingActivitySelectedObject => SelectedTile?.Content.GetStructure() != null;

        public PCTerrainGridTile GetCurrentSelectedTile() => SelectedTile;

        private void Update()
        {
            if (InputManager.GetPlayer.GetButtonDown("Select") && PCTerrainGridController.Instance)
            {
                SelectedTile = PCTerrainGridController.Instance.GetTile((int)Input.mousePosition.x, (int)Input.mousePosition.y);
            }
        }
    }
}
