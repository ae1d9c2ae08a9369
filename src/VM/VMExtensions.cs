using System.Collections.Generic;

/// <summary>
/// String helpers for every namespace.
/// </summary>
public static class VMStringExtensions
{
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }
}

namespace VM
{
    public static class VMDictionaryExtensions
    {
        /// <summary>
        /// The value under the key, or default when it is missing.
        /// </summary>
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            return key != null && dictionary.TryGetValue(key, out TValue value) ? value : default;
        }
    }
}
