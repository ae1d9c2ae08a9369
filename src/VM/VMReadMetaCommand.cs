using System;
using UnityEngine;

namespace VM
{
    /// <summary>
    /// Reads only the meta header of a save, at once.
    /// </summary>
    public class VMReadMetaCommand : VMSaveLoadCommandAbstract
    {
        /// <summary>
        /// Null when the file is missing or unreadable.
        /// </summary>
        public VMSerializationSaveDataMeta Run(string relativePath)
        {
            try
            {
                var meta = VMSaveSerializer.ReadMeta(GetFullPath(relativePath));
                return meta == null ? null : new VMSerializationSaveDataMeta { Meta = meta };
            }
            catch (Exception e)
            {
                Debug.LogWarning("VMReadMetaCommand: can't read meta of [" + relativePath + "]: " + e.Message);
                return null;
            }
        }
    }
}
