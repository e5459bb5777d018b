/*
 * Minimal text box contract that exposes only Focus, which returns a bool.
 */
namespace MeteorLibraryPL.Interface
{
    public interface InterTextBox
    {
        bool Focus();
    }
}
