using System;
using System.Collections.Generic;

namespace VM
{
    /// <summary>
    /// A dictionary that assets can hold as data.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
