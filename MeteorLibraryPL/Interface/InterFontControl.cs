/*
 * Lets styling code set font size and text colour on any implementing control.
 */
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    public interface InterFontControl
    {
        double FontSize { get; set; }
        Color TextColor { get; set; }
    }
}
