/*
 * A ScrollView turned into a container so the library's lookups can pass through it. Children
 * presents Content as a one-item list, and the Fnt* lookups are forwarded to ModGenContainer over
 * all views below. JsonPostDataTableName and TabCutDown are stored for the container interface;
 * nothing here reads them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// Scroll view that is a container, so a page whose Content is a scroll view can still find,
    /// walk and focus the fields of the view it scrolls.
    /// </summary>
    public class CustomizeXScrollView : ScrollView, InterContainerControl
    {
        #region " Private Variable "
        private string varJsonPostDataTableName = "";
        #endregion

        #region " InterContainerControl "
        public string JsonPostDataTableName
        {
            get
            {
                return varJsonPostDataTableName;
            }
            set
            {
                // null is stored as "", so the property never returns null.
                varJsonPostDataTableName = value == null ? "" : value;
            }
        }
        public bool TabCutDown { get; set; }
        /// <summary>
        /// The scrolled view as the only child; read only, since the child is set through Content.
        /// </summary>
        public IList<View> Children
        {
            get
            {
                // A new list is built on each read: it is empty when Content is null. A later
                // change of Content does not show in a list read earlier, and adding to the list
                // throws NotSupportedException.
                return new ReadOnlyCollection<View>(Content == null ? new View[0] : new View[] { Content });
            }
        }
        public View FntFindNextControl(View ctrl, bool blnVisibleOnly = false)
        {
            // FntAllViews is rebuilt per call, so every lookup sees the current Content.
            return ModGenContainer.FntFindNextControl(ModGenContainer.FntAllViews(this), ctrl, blnVisibleOnly);
        }
        public View FntFindMeteorControl(string varDatabaseFieldName)
        {
            return ModGenContainer.FntFindMeteorControl(ModGenContainer.FntAllViews(this), varDatabaseFieldName);
        }
        public View FntFindControlByID(string varBaseID)
        {
            return ModGenContainer.FntFindControlByID(ModGenContainer.FntAllViews(this), varBaseID);
        }
        public ObservableCollection<View> FntFindControlByClass(string varBaseClass)
        {
            return ModGenContainer.FntFindControlByClass(ModGenContainer.FntAllViews(this), varBaseClass);
        }
        public ObservableCollection<View> FntFindControl<T>()
        {
            return ModGenContainer.FntFindControl<T>(ModGenContainer.FntAllViews(this));
        }
        public ObservableCollection<View> FntFindFocusableControl()
        {
            return ModGenContainer.FntFindFocusableControl(ModGenContainer.FntAllViews(this));
        }
        public View FntFindNextFocusableControl(View vwTarget)
        {
            return ModGenContainer.FntFindNextFocusableControl(ModGenContainer.FntAllViews(this), vwTarget);
        }
        #endregion

        #region " Public Constructor "
        public CustomizeXScrollView()
        {
        }
        #endregion
    }
}
