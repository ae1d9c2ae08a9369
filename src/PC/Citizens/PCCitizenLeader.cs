using PC.Actors;
using PC.Extensions;
using VM;

namespace PC.Citizens
{
    /// <summary>
    /// A tribe's leader in a game, made from a leader asset and played by its actor.
    /// </summary>
    public class PCCitizenLeader : VMSerializableScriptableObject
    {
        public PCCitizenLeaderAsset Asset;

        /// <summary>
        /// Linked by the citizen manager after initialization and after a load; not saved.
        /// </summary>
        public PCActorsAsset Actor { get; set; }

        public string GetId() => Asset.Data.ID;

        public string GetName() => !Actor ? GetId() : string.IsNullOrEmpty(Actor.Data.Name) ? Actor.Data.NameKeys[0].GetTranslationFromId() : Actor.Data.Name;
    }
}
