using System;

namespace VM.MVVM
{
    /// <summary>
    /// Marks a view-model property that views may bind by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MVVMBidingAttribute : Attribute
    {
    }
}
