/*
 * Exposes a settable spacing value for panel-style layouts.
 */
namespace MeteorLibraryPL.Interface
{
    public interface InterPanel
    {
        double Spacing { get;set; }
    }
}
