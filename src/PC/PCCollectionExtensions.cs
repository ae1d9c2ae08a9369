using System.Collections.Generic;

namespace PC
{
	public static class PCCollectionExtensions
	{
		public static bool IsNullOrEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;
	}
}
