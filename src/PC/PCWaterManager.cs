/*
 * Adds nothing to the base manager; every lifecycle hook stays empty.
 */
namespace PC
{
	public class PCWaterManager : PCManager
	{
	}
}
