namespace PC
{
	public class PCDayPhaseSettingsManager : PCManager
	{
	}
}
