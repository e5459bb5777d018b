/*
 * A StackLayout that serves as the library's general container. It carries theme, tab and posting
 * settings, and it exposes swipe, click and touch-outside events for gesture code elsewhere to
 * raise. Every control lookup is forwarded to ModGenContainer over a flattened list of the views
 * below the panel. Each custom event is backed by a private delegate. Adding a handler also calls
 * ModLibPublic.SubOnCustomEventAdded with this panel; removing one calls nothing. The Have*
 * properties and FntCheckSwipeEvent report whether anyone is listening, and the On* methods are
 * the raise points, always passing this panel as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace MeteorGeneralXF.CustomControl
{
    /// <summary>
    /// The StackLayout that every form is built of. Its JsonPostDataTableName names the WSData
    /// table its fields are posted under; the FntFind* lookups search all views below it.
    /// </summary>
    public class CustomizeXPanel : StackLayout, InterContainerControl, InterBaseControl, InterSwipeControl, InterClickControl
    {
        #region " Private Variable "
        private ModLibVariable.EnmThemeOption enmTheme;
        private string varJsonPostDataTableName = "";
        /// <summary>
        /// Starts at -1, so a panel whose TabIndex is never assigned reads -1.
        /// </summary>
        private int intTabIndex = -1;
        /// <summary>
        /// Holds (-1, -1) until something assigns PointStart; this class only stores it.
        /// </summary>
        private Point pStart = new Point(-1, -1);
        #endregion

        #region " Public Variable "
        public ModLibVariable.EnmThemeOption Theme
        {
            get
            {
                return enmTheme;
            }
            set
            {
                enmTheme = value;
                ModGenPub.SubSetTheme(this);
            }
        }
        public string BaseID { get; set; }
        public string BaseClass { get; set; }
        public int TabIndex
        {
            get
            {
                return intTabIndex;
            }
            set
            {
                intTabIndex = value;
            }
        }
        /// <summary>
        /// Null reads as "", the name of no table, so the fields go to the nearest parent that
        /// names one.
        /// </summary>
        public string JsonPostDataTableName
        {
            get
            {
                return varJsonPostDataTableName;
            }
            set
            {
                varJsonPostDataTableName = value == null ? "" : value;
            }
        }
        /// <summary>
        /// The border settings and TabCutDown are only stored here; nothing in this class reads
        /// them.
        /// </summary>
        public bool TabCutDown { get; set; }
        public Color BorderColor { get; set; } = Color.Transparent;
        public double BorderWidth { get; set; }
        public double BorderRadius { get; set; }
        public Color BorderShadowColor { get; set; } = Color.Transparent;
        public double BorderShadowWidth { get; set; }
        #endregion

        #region " InterSwipeControl "
        /// <summary>
        /// The events are kept private so the public add accessors can do extra work when a handler
        /// is attached.
        /// </summary>
        private event EventHandler SwipeDownEvent, SwipeUpEvent, SwipeLeftEvent, SwipeRightEvent;
        public int SwipeLeftRightDistance { get; set; }
        public int SwipeUpDowntDistance { get; set; }
        /// <summary>
        /// StartSwipeTime, PointStart and StartClickTime are plain storage for whatever code tracks
        /// a gesture in progress.
        /// </summary>
        public long StartSwipeTime { get; set; }
        public Point PointStart
        {
            get
            {
                return pStart;
            }
            set
            {
                pStart = value;
            }
        }
        public bool HaveSwipeEvent
        {
            get
            {
                // True as soon as any one direction has a handler.
                return SwipeDownEvent != null || SwipeUpEvent != null || SwipeLeftEvent != null || SwipeRightEvent != null;
            }
        }
        public event EventHandler SwipeDown
        {
            // SubOnCustomEventAdded runs on every add, even a second handler for the same
            // direction. Removal does not call it, so HaveSwipeEvent is the live answer after
            // removals.
            add { SwipeDownEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { SwipeDownEvent -= value; }
        }
        public event EventHandler SwipeUp
        {
            add { SwipeUpEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { SwipeUpEvent -= value; }
        }
        public event EventHandler SwipeLeft
        {
            add { SwipeLeftEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { SwipeLeftEvent -= value; }
        }
        public event EventHandler SwipeRight
        {
            add { SwipeRightEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { SwipeRightEvent -= value; }
        }
        public void OnSwipeUp()
        {
            // With no handler this does nothing; otherwise a fresh EventArgs is passed on each
            // raise.
            SwipeUpEvent?.Invoke(this, new EventArgs());
        }
        public void OnSwipeDown()
        {
            SwipeDownEvent?.Invoke(this, new EventArgs());
        }
        public void OnSwipeLeft()
        {
            SwipeLeftEvent?.Invoke(this, new EventArgs());
        }
        public void OnSwipeRight()
        {
            SwipeRightEvent?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// True when a handler listens for a swipe in that direction.
        /// </summary>
        public bool FntCheckSwipeEvent(ModLibVariable.EnmSwipeDirection enm)
        {
            switch (enm)
            {
                case ModLibVariable.EnmSwipeDirection.Up:
                    return SwipeUpEvent != null;
                case ModLibVariable.EnmSwipeDirection.Down:
                    return SwipeDownEvent != null;
                case ModLibVariable.EnmSwipeDirection.Left:
                    return SwipeLeftEvent != null;
                case ModLibVariable.EnmSwipeDirection.Right:
                    return SwipeRightEvent != null;
            }
            // Reached for any enum value other than the four directions handled above.
            return false;
        }
        #endregion

        #region " InterClickControl "
        private event ModLibVariable.ClickedEventHandler ClickedEvent;
        private event EventHandler TouchOutSideEvent;
        public long StartClickTime { get; set; }
        public bool HaveClickEvent
        {
            get
            {
                return ClickedEvent != null;
            }
        }
        public bool HaveTouchOutSideEvent
        {
            get
            {
                return TouchOutSideEvent != null;
            }
        }
        public event ModLibVariable.ClickedEventHandler Clicked
        {
            // Clicked and TouchOutSide notify ModLibPublic on add in the same way as the swipe
            // events.
            add { ClickedEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { ClickedEvent -= value; }
        }
        public event EventHandler TouchOutSide
        {
            add { TouchOutSideEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { TouchOutSideEvent -= value; }
        }
        public void OnClicked(int intSameObject)
        {
            // intSameObject is passed into the ClickedEventArgs unchanged.
            ClickedEvent?.Invoke(this, new MeteorLibraryPL.Public.ClickedEventArgs(intSameObject));
        }
        public void OnTouchOutSide()
        {
            TouchOutSideEvent?.Invoke(this, new EventArgs());
        }
        #endregion

        #region " Repeater "
        private event ModLibVariable.RepeaterInitialEventHandler RepeaterInitialEvent;
        /// <summary>
        /// Raised by the grid when the row this panel is the template of is bound to its data.
        /// </summary>
        public event ModLibVariable.RepeaterInitialEventHandler RepeaterInitial
        {
            // Unlike the gesture events, adding a handler here does not call
            // SubOnCustomEventAdded.
            add { RepeaterInitialEvent += value; }
            remove { RepeaterInitialEvent -= value; }
        }
        public void OnRepeaterInitial(JObject jData)
        {
            // Handlers receive jData wrapped in RepeaterInitialEventArgs, with this panel as
            // sender.
            RepeaterInitialEvent?.Invoke(this, new RepeaterInitialEventArgs(jData));
        }
        #endregion

        #region " Public Constructor "
        public CustomizeXPanel()
        {
        }
        #endregion

        #region " InterContainerControl "
        // The lookups search all views below this panel; ModGenContainer holds them for every
        // container of the library.
        public View FntFindNextControl(View ctrl, bool blnVisibleOnly = false)
        {
            // FntAllViews is rebuilt on every call, so each search sees views added or removed
            // since the last lookup, at the cost of walking the whole subtree each time.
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
            // T is only handed on to ModGenContainer; this class puts no constraint on it.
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
    }
}
