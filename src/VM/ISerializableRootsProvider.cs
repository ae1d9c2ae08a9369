using System;

namespace VM
{
    /// <summary>
    /// Gives the save the objects to write, and the load the fresh objects to fill.
    /// </summary>
    public interface ISerializableRootsProvider
    {
        VMSerializableScriptableObject[] GetRoots();

        /// <summary>
        /// The fresh root registered under the type, or null.
        /// </summary>
        VMSerializableScriptableObject GetRoot(Type type);

        /// <summary>
        /// Called when a save can't be read.
        /// </summary>
        void HandleLoadingError();
    }
}
