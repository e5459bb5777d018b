using MeteorLibraryPL.Public;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    /// <summary>
    /// Interface for controls that support custom events.
    /// </summary>
    public interface InterCustomEventControl
    {
        /// <summary>
        /// Called when a handler is attached to one of the control's custom events.
        /// </summary>
        void OnCustomEventAdded();
    }
}
