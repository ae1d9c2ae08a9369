/*
 * A manager asset that only has the base class's empty lifecycle hooks.
 */
namespace PC
{
	public class PCResultDescriptionManager : PCManager
	{
	}
}
