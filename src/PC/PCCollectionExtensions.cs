/*
 * Collection helpers whose randomness comes from UnityEngine.Random, so they follow its seed.
 */
using System.Collections.Generic;
using System.Linq;

namespace PC
{
	public static class PCCollectionExtensions
	{
		public static bool IsNullOrEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;

		public static void Shuffle<T>(this IList<T> list)
		{
			// Fisher–Yates shuffle: from the end, each slot swaps with a random slot at or before
			// it; the int overload of Range excludes its max, hence i + 1.
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				(list[i], list[j]) = (list[j], list[i]);
			}
		}

		/// <summary>
		/// A uniform pick; the default value when the source is empty.
		/// </summary>
		public static T GetRandomElement<T>(this IEnumerable<T> source)
		{
			// A list is used as it is; any other sequence is enumerated once into a list.
			IList<T> list = source as IList<T> ?? source.ToList();
			return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
		}
	}
}
