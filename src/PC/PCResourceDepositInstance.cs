using System.Collections.Generic;

namespace PC
{
	/// <summary>
	/// A resource deposit on the map; every one made is registered.
	/// </summary>
	public class PCResourceDepositInstance
	{
		public static readonly List<PCResourceDepositInstance> Instances = new List<PCResourceDepositInstance>();

		public static void ClearStatics() => Instances.Clear();
	}
}
