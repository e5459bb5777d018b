/*
 * Contract for a page that lists all its views and knows whether it has appeared. It holds a main
 * layout and a message control, and it can show either a custom dialog view or a text dialog.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace MeteorLibraryPL.Interface
{
    public interface InterPage
    {
        /// <summary>
        /// List All View
        /// </summary>
        List<View> AllViews { get; }
        
        bool IsAppeared { get; }

        View Content { get; set; }

        InterContainerControl MainLayout { get; }

        InterMessageControl MessageControl { get; }

        void SubShowDialog(View vDialog);
        /// <summary>
        /// Button texts and actions default to null, so a caller can pass only the title and the
        /// body.
        /// </summary>
        void SubShowDialog(string varTitle, string varContentText, string varTrueButtonText = null, string varFalseButtonText = null,
            System.Action acTrue = null, System.Action acFalse = null, System.Action acIgnore = null
            );
    }
}
