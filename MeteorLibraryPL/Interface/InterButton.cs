namespace MeteorLibraryPL.Interface
{
    /// <summary>
    /// Marks a fill control that is a button: focus moves pass it, and an invoked completion
    /// clicks it instead of focusing it.
    /// </summary>
    public interface InterButton
    {
    }
}
