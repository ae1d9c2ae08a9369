using System.Collections.Generic;

namespace PC.Buildings
{
    /// <summary>
    /// A building on the map; every one made is registered.
    /// </summary>
    public class PCBuildingInstance
    {
        public static readonly List<PCBuildingInstance> Instances = new List<PCBuildingInstance>();

        public static void ClearStatics() => Instances.Clear();
    }
}
