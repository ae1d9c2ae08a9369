using Zenject;

namespace VM
{
    /// <summary>
    /// The owner of the save tree; the serialization manager is the service it saves and loads through.
    /// </summary>
    public abstract class VMRoot : VMSerializableScriptableObject
    {
        [Inject] public VMSerializationManager SerializationManager;
    }
}
