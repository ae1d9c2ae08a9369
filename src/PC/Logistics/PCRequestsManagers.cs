namespace PC.Logistics
{
    /// <summary>
    /// A queue of work requests, made fresh for every game.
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
