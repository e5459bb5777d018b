/*
 * Contract for a list fed by a JSON array, with a header layout, its child views in sorted order,
 * per-item updates, and async scrolling back to the top.
 */
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    public interface InterListing
    {
        Newtonsoft.Json.Linq.JArray ItemSourceJSon { get; set; }

        string JsonPostDataTableName { get; set; }

        void SubUpdateItem(int intCheckNo, bool blnUpdateViewCellControl, params View[] arrControl);

        Layout<View> Header { get; }

        System.Collections.Generic.List<View> SortedChildren { get; }

        System.Threading.Tasks.Task SubScrollToTop(Element e);
    }
}
