using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    /// <summary>
    /// Interface for combo box controls.
    /// </summary>
    public interface InterComboBox
    {
        /// <summary>
        /// Gives the box focus and opens its drop-down list.
        /// </summary>
        void SubFocusAndPopUp();
    }
}
