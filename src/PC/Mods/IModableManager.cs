namespace PC.Mods
{
    /// <summary>
    /// Marks a manager whose data mods may change.
    /// </summary>
    public interface IModableManager
    {
    }
}
