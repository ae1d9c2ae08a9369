namespace PC.ViewModels
{
    /// <summary>
    /// An element of a bound list, told whether it is the last one.
    /// </summary>
    public interface IPCCollectionElement
    {
        bool IsLastCollectionElement { get; set; }
    }
}
