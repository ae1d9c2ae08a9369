namespace PC.Statistics
{
    public class PCDailyLogsManager : PCManager
    {
    }
}
