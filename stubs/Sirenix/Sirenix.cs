// Stand-in for Odin Inspector (Sirenix, outside library): serialized bases and the utility extensions the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static bool IsNullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;

        /// <summary>Runs the action on each item at once and returns the source.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }

            return source;
        }
    }

    public static class UnityExtensions
    {
        /// <summary>True for a C# null and for a destroyed object.</summary>
        public static bool SafeIsUnityNull(this UnityEngine.Object obj) => obj == null;
    }
}
