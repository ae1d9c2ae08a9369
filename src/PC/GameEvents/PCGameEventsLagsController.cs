/*
 * Declares a manager type with nothing beyond PCManager.
 */
namespace PC.GameEvents
{
    public class PCGameEventsLagsController : PCManager
    {
    }
}
