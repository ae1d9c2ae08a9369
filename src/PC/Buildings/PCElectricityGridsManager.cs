/*
 * Declares the electricity grids manager as a PCManager without members.
 */
namespace PC.Buildings
{
    public class PCElectricityGridsManager : PCManager
    {
    }
}
