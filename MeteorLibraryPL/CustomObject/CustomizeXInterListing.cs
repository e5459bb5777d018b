/*
 * Implements InterListing with placeholder behaviour. Only JsonPostDataTableName and
 * ItemSourceJSon hold values, and the JArray is kept in jSource. Header and SortedChildren return
 * null, SubScrollToTop returns null instead of a task, and SubUpdateItem does nothing.
 */
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MeteorLibraryPL.CustomObject
{
    public class CustomizeXInterListing : Interface.InterListing
    {
        private JArray jSource;

        public string JsonPostDataTableName { get; set; } = "";
        public Layout<View> Header
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// The getter and setter pass the same JArray reference through unchanged.
        /// </summary>
        public JArray ItemSourceJSon
        {
            get
            {
                return jSource;
            }

            set
            {
                jSource = value;
            }
        }

        public List<View> SortedChildren
        {
            get
            {
                return null;
            }
        }

        public Task SubScrollToTop(Element e)
        {
            return null;
        }

        public void SubUpdateItem(int intCheckNo, bool blnUpdateViewCellControl, params View[] arrControl)
        {
        }
    }
}
