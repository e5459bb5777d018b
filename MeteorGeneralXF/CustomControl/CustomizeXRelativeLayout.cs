/*
 * A RelativeLayout that acts as a container in the library's lookup model and tells listeners when
 * it gets a parent. OnParentSet runs the base implementation first, so Parent is already updated
 * when ParentSet handlers run. The event is raised on every call to OnParentSet, including one
 * where the layout is removed and Parent becomes null. Lookups flatten the view tree through
 * ModGenContainer on each call. The explicit Children member gives the interface the layout's own
 * live child list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// The page's main layout (CustomizeXContentPage.MainLayout): it holds the page content, the
    /// loading bar, the message banner and any dialog, placed by constraints.
    /// </summary>
    public class CustomizeXRelativeLayout : RelativeLayout, InterContainerControl
    {
        #region " Private Variable "
        /// <summary>
        /// Starts as "", which names no table.
        /// </summary>
        private string varJsonPostDataTableName = "";
        #endregion

        #region " Public Variable "
        public string BaseID { get; set; }
        #endregion

        #region " Public Event "
        private event EventHandler EventParentSet;
        /// <summary>
        /// Raised once the layout is given its parent (the page), so a child can wait for the page.
        /// </summary>
        public event EventHandler ParentSet
        {
            add { EventParentSet += value; }
            remove { EventParentSet -= value; }
        }
        protected override void OnParentSet()
        {
            // Calling the base first keeps the framework's parent handling intact and makes the
            // new Parent visible to the handlers below.
            base.OnParentSet();
            if (EventParentSet != null)
            {
                // Handlers run synchronously inside OnParentSet, in the order they were added.
                EventParentSet(this, new EventArgs());
            }
        }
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
        /// The explicit implementation hands the interface the layout's own Children collection, so
        /// a view added through the interface is added to the layout itself.
        /// </summary>
        IList<View> InterContainerControl.Children
        {
            get
            {
                return Children;
            }
        }
        public View FntFindNextControl(View ctrl, bool blnVisibleOnly = false)
        {
            // Each lookup rebuilds the flattened list, so it reflects the current tree.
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
        public CustomizeXRelativeLayout()
        {
        }
        #endregion
    }
}
