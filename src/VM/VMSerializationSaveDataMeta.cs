using System;
using System.Collections.Generic;

namespace VM
{
    /// <summary>
    /// The key-value header of a save, readable without the saved roots.
    /// </summary>
    [Serializable]
    public class VMSerializationSaveDataMeta
    {
        public Dictionary<string, string> Meta = new Dictionary<string, string>();
    }
}
