/*
 * Exposes the same IsPresented flag that Xamarin.Forms MasterDetailPage uses for its master pane.
 */
namespace MeteorLibraryPL.Interface
{
    public interface InterMasterDetailPage
    {
        bool IsPresented { get; set; }
    }
}
