/*
 * Lets a control publish screen-orientation changes, and reports whether any handler is attached
 * to ScreenOrientationChanged.
 */
using MeteorLibraryPL.Public;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace MeteorLibraryPL.Interface
{
    public interface InterOrientationControl
    {
        event ScreenOrientationChangedEventHandler ScreenOrientationChanged;
        bool HaveScreenOrientationChangedEvent { get; }
        void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e);
    }
}
