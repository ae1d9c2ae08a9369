namespace PC.GameEvents
{
    public class PCGameEventsFlagsController : PCManager
    {
    }
}
