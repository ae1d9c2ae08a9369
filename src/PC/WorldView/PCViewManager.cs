namespace PC.WorldView
{
    /// <summary>
    /// The world view layer of a game: the views of the game's objects.
    /// </summary>
    public class PCViewManager : PCManager
    {
        /// <summary>
        /// Starts the layer without the views of an earlier game.
        /// </summary>
        public void PreInitialize(PCGameManager gameManager)
        {
            PCWorldObject.ClearStatics();
            PCWorldViewStructure.ClearStructuresMarkedToUpdatePrefabModificators();
        }

        /// <summary>
        /// Tears the layer down; the next game gets a new view manager.
        /// </summary>
        public void Dispose()
        {
            SetInternalDestroy();
            DestroyImmediate(this);
        }
    }
}
