/*
 * Empty managers, one per kind of request: resources, constructions, scavenging, exploration and
 * events. All derive from the abstract requests manager, and only the resource one also implements
 * IResourceRequestManager.
 */
namespace PC.Logistics
{
    /// <summary>
    /// The work requests of one kind, made fresh for every game.
    /// </summary>
    public abstract class PCAbstractRequestsManager : PCManager
    {
    }

    public interface IResourceRequestManager
    {
        void Initialize(PCGameManager gameManager);
    }

    public class PCResourceRequestManager : PCAbstractRequestsManager, IResourceRequestManager
    {
    }

    public class PCConstructionsRequestsManager : PCAbstractRequestsManager
    {
    }

    public class PCScavengeRequestsManager : PCAbstractRequestsManager
    {
    }

    public class PCExploreRequestsManager : PCAbstractRequestsManager
    {
    }

    public class PCEventRequestsManager : PCAbstractRequestsManager
    {
    }
}
