using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Xamarin.Forms;

namespace MeteorGeneralXF.Public
{
    /// <summary>
    /// The FntFind* lookups of InterContainerControl, shared by the library's containers
    /// (CustomizeXPanel, CustomizeXRelativeLayout, CustomizeXScrollView). Each one searches
    /// vAll, the views below the container in search order (FntAllViews).
    /// </summary>
    public static class ModGenContainer
    {
        #region " InterContainerControl "
        /// <summary>
        /// Every view below eRoot, depth first in child order. The parts inside a field (a text
        /// box's entry and icon) are not searched.
        /// </summary>
        public static List<View> FntAllViews(Element eRoot)
        {
            List<View> vList = new List<View>();
            SubAddViews(eRoot, vList);
            return vList;
        }
        public static void SubAddViews(Element eParent, List<View> vList)
        {
            foreach (Element e in ((IElementController)eParent).LogicalChildren)
            {
                if (e is View)
                {
                    vList.Add((View)e);
                }
                if (!(e is InterFillControl))
                {
                    SubAddViews(e, vList);
                }
            }
        }
        public static View FntFindNextControl(List<View> vAll, View ctrl, bool blnVisibleOnly = false)
        {
            List<View> vList = vAll.Where(m => m is InterFillControl).ToList();
            for (int i = vList.IndexOf(ctrl) + 1; i > 0 && i < vList.Count; i++)
            {
                if (!blnVisibleOnly || (vList[i].IsVisible && !vList[i].FntHaveParentHide()))
                {
                    return vList[i];
                }
            }
            return null;
        }
        public static View FntFindMeteorControl(List<View> vAll, string varDatabaseFieldName)
        {
            return vAll.FirstOrDefault(m => m is InterFillControl && ((InterFillControl)m).DatabaseFieldName == varDatabaseFieldName);
        }
        public static View FntFindControlByID(List<View> vAll, string varBaseID)
        {
            return vAll.FirstOrDefault(m => m is InterBaseControl && ((InterBaseControl)m).BaseID == varBaseID);
        }
        public static ObservableCollection<View> FntFindControlByClass(List<View> vAll, string varBaseClass)
        {
            return new ObservableCollection<View>(vAll.Where(m => m is InterBaseControl && ((InterBaseControl)m).BaseClass != null
                && ((InterBaseControl)m).BaseClass.Split(' ').Contains(varBaseClass)));
        }
        public static ObservableCollection<View> FntFindControl<T>(List<View> vAll)
        {
            return new ObservableCollection<View>(vAll.Where(m => m is T));
        }
        public static ObservableCollection<View> FntFindFocusableControl(List<View> vAll)
        {
            return new ObservableCollection<View>(vAll.Where(m => m is InterFillControl && m is InterBaseControl
                && ((InterBaseControl)m).TabIndex > 0 && !((InterFillControl)m).TabSkip && m.IsEnabled && m.IsVisible));
        }
        public static View FntFindNextFocusableControl(List<View> vAll, View vwTarget)
        {
            ObservableCollection<View> vList = FntFindFocusableControl(vAll);
            int i = vList.IndexOf(vwTarget);
            return i >= 0 && i + 1 < vList.Count ? vList[i + 1] : null;
        }
        #endregion
    }
}
