/*
 * Wraps whatever is assigned to Content in a relative layout and stacks a loading overlay and a
 * message bar above it, each pinned to the bottom or top edge. Progress reports sent through
 * SubRaiseProgressChanged reach the page's own handler, which shows, updates or hides the loading
 * overlay. Appearing keeps the overlay only while the page token is running, replaces a cancelled
 * token, raises Appeared and hands the page to the library's shown listener. Shown moves focus to
 * the first control. Dialogs are centred over a dark backdrop in the same layout. The back button
 * asks for confirmation before leaving while the token is running.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Xamarin.Forms;
using System.ComponentModel;

using Plugin.Share;
using Plugin.Share.Abstractions;

using MeteorLibraryPL.Public;
using MeteorLibraryPL.Class;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace MeteorGeneralXF.CustomControl
{
    public class CustomizeXContentPage : ContentPage, MeteorLibraryPL.Interface.InterProgressControl, MeteorLibraryPL.Interface.InterPage, MeteorLibraryPL.Interface.InterOrientationControl, MeteorLibraryPL.Interface.InterClickControl
    {
        /// <summary>
        /// When true, the Shown handler focuses the first control of Content, but only if Content
        /// is an InterContainerControl.
        /// </summary>
        public bool FocusContolWhenShown { get; set; } = true;

        /// <summary>
        /// Only the Dispose handler reads this; OnDisappearing does not cancel anything.
        /// </summary>
        public bool CancelTaskWhenDisappearing { get; set; } = true;

        /// <summary>
        /// Read by OnBackButtonPressed; when false, back presses are swallowed without navigating
        /// because that override always returns true.
        /// </summary>
        public bool PopAsyncWhenBackButtonPressed { get; set; } = true;

        /// <summary>
        /// Chooses the edge a pinned overlay sits on: Bottom puts it at parent height minus its own
        /// height, Up puts it at y 0.
        /// </summary>
        public enum EnmStandardControlDirection
        {
            Bottom,
            Up
        }
        /// <summary>
        /// The layout constraints read these fields each time rlContent lays out, so a change shows
        /// up on the next layout pass.
        /// </summary>
        private EnmStandardControlDirection enmLoadingControlDirectionThis = EnmStandardControlDirection.Bottom;
        private EnmStandardControlDirection enmMessageControlDirectionThis = EnmStandardControlDirection.Bottom;
        public EnmStandardControlDirection LoadingControlDirection
        {
            get { return enmLoadingControlDirectionThis; }
            set { enmLoadingControlDirectionThis = value; }
        }
        public EnmStandardControlDirection MessageControlDirection
        {
            get { return enmMessageControlDirectionThis; }
            set { enmMessageControlDirectionThis = value; }
        }
        /// <summary>
        /// Cleared and refilled on every read of AllViews.
        /// </summary>
        List<View> vAllView = new List<View>();
        private View vValue;
        private CustomizeXThemeEditor teForm;
        public Point PointStart { get; set; } = new Point(-1, -1);
        private CustomizeXDialogContainer dlg;

        /// <summary>
        /// Counts OnShown calls and is passed in ShownEventArgs, so the first shown reports 1.
        /// </summary>
        private int ShowHowManyTime { get; set; }

        private event ScannerTextEventHandler ScannerEnterEvent;
        private event ClickedEventHandler ClickedEvent;
        private event ProgressChangedEvenHandler EventProgressChanged;
        private event EventHandler TouchOutSideEvent, AppearedEvent, DisappearedEvent, AfterFocusWhenAppearingEvent;
        private event ShownEvenHandler ShownEvent;
        private event EventHandler DisposeEvent;
        private event ScreenOrientationChangedEventHandler ScreenOrientationChangedEvent;
        public long StartClickTime { get; set; }

        /// <summary>
        /// Replaced by SubReCreateCancelToken once cancelled, so callers should read CancelToken
        /// again after the page reappears.
        /// </summary>
        MeteorLibraryPL.Class.clsCustomizeCTS ctsForm = new MeteorLibraryPL.Class.clsCustomizeCTS();
        /// <summary>
        /// Starts visible; OnAppearing hides it unless the token is running.
        /// </summary>
        CustomizeXLoading lcForm = new CustomizeXLoading() { IsVisible = true };
        CustomizeXMessage msForm = new CustomizeXMessage() { IsVisible = false };
        /// <summary>
        /// A single backdrop instance is shared by every dialog; SubDisableMainScreen adds it and
        /// SubEnableMainScreen removes it.
        /// </summary>
        CustomizeXPanel pnlBackDrop = new CustomizeXPanel() { BaseID = "pnlBackDrop", BackgroundColor = Color.Black, Opacity = 0.7 };
        /// <summary>
        /// Becomes base.Content when Content is set, and holds the content, the overlays, the theme
        /// editor and any dialog.
        /// </summary>
        CustomizeXRelativeLayout rlContent = new CustomizeXRelativeLayout()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BaseID = "pnlBig"
        };

        public bool ShowCustomNavigationBar { get; set; }

        protected CustomizeXLoading LoadingControl => lcForm;
        public MeteorLibraryPL.Class.clsCustomizeCTS CancelToken => ctsForm;
        public CustomizeXThemeEditor ThemeEditor
        {
            get
            {
                // teForm is assigned before the getter refers to ThemeEditor again, so those inner
                // reads return the new instance instead of recursing; its vertical position
                // follows MessageControlDirection.
                if (teForm == null)
                {
                    teForm = new CustomizeXThemeEditor() { IsVisible = false };
                    ThemeEditor.ParentContainer = rlContent;
                    rlContent.Children.Add(ThemeEditor, Constraint.Constant(0),
                       Constraint.RelativeToParent((Parent) => { return MessageControlDirection == EnmStandardControlDirection.Bottom ? Parent.Height - ThemeEditor.Height : 0; }),
                       Constraint.RelativeToParent((Parent) => { return Parent.Width; }));
                    rlContent.RaiseChild(ThemeEditor);
                }
                return teForm;
            }
        }
        public MeteorLibraryPL.Interface.InterMessageControl MessageControl => msForm;
        public MeteorLibraryPL.Interface.InterContainerControl MainLayout => rlContent;
        public bool HaveSwipeEvent => false;
        public bool HaveScreenOrientationChangedEvent => (ScreenOrientationChangedEvent != null);
        public bool HaveTouchOutSideEvent => (TouchOutSideEvent != null);
        /// <summary>
        /// Reads Page's private _hasAppeared field through the library's reflection helper and
        /// casts the result to bool.
        /// </summary>
        public bool IsAppeared => (bool)MeteorLibraryPL.Public.ModLibPublic.FntRetrievePrivateField(this, typeof(Page), "_hasAppeared");

        public bool HaveClickEvent => (ClickedEvent != null);

        /// <summary>
        /// Rebuilt on each read; Content is cast to InterContainerControl, so it must implement
        /// that interface.
        /// </summary>
        public List<View> AllViews
        {
            get
            {
                SubRetrieveAllView();
                return vAllView;
            }
        }

        public event ScannerTextEventHandler ScannerEnter
        {
            add { ScannerEnterEvent += value; }
            remove { ScannerEnterEvent -= value; }
        }

        /// <summary>
        /// Adding a handler also passes the page to ModLibPublic.SubOnCustomEventAdded; removing
        /// one does not.
        /// </summary>
        public event ClickedEventHandler Clicked
        {
            add { ClickedEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { ClickedEvent -= value; }
        }
        public event ProgressChangedEvenHandler ProgressChanged
        {
            add { EventProgressChanged += value; }
            remove { EventProgressChanged -= value; }
        }
        public event EventHandler TouchOutSide
        {
            add { TouchOutSideEvent += value; ModLibPublic.SubOnCustomEventAdded(this); }
            remove { TouchOutSideEvent -= value; }
        }
        public event ShownEvenHandler Shown
        {
            add { ShownEvent += value; }
            remove { ShownEvent -= value; }
        }
        public event EventHandler Appeared
        {
            add { AppearedEvent += value; }
            remove { AppearedEvent -= value; }
        }
        public event EventHandler AfterFocusWhenAppearing
        {
            add { AfterFocusWhenAppearingEvent += value; }
            remove { AfterFocusWhenAppearingEvent -= value; }
        }
        public event EventHandler Disappeared
        {
            add { DisappearedEvent += value; }
            remove { DisappearedEvent -= value; }
        }
        public event EventHandler Dispose
        {
            add { DisposeEvent += value; }
            remove { DisposeEvent -= value; }
        }
        public event ScreenOrientationChangedEventHandler ScreenOrientationChanged
        {
            add { ScreenOrientationChangedEvent += value; }
            remove { ScreenOrientationChangedEvent -= value; }
        }
        /// <summary>
        /// Hides ContentPage.Content: the value is stored and placed in rlContent, and rlContent
        /// becomes the real page content.
        /// </summary>
        public new View Content
        {
            get { return vValue; }
            set
            {
                var v = value as Layout<View>;
                if (value is Layout<View>) { v = value as Layout<View>; }
                else if (value is CustomizeXScrollView) { v = ((CustomizeXScrollView)value).Content as Layout<View>; }

                vValue = value;
                // Content fills the layout: x and y 0, with the parent's width and height.
                rlContent.Children.Add(value, Constraint.Constant(0), Constraint.Constant(0),
                    Constraint.RelativeToParent((Parent) => { return Parent.Width; }),
                    Constraint.RelativeToParent((Parent) => { return Parent.Height; }));
                // With Bottom, y is parent height minus control height, for example 800 − 60 =
                // 740; with Up, y is 0.
                rlContent.Children.Add(LoadingControl, Constraint.Constant(0),
                    Constraint.RelativeToParent((Parent) => { return LoadingControlDirection == EnmStandardControlDirection.Bottom ? Parent.Height - LoadingControl.Height : 0; }),
                    Constraint.RelativeToParent((Parent) => { return Parent.Width; }));
                rlContent.Children.Add((View)MessageControl, Constraint.Constant(0),
                    Constraint.RelativeToParent((Parent) => { return MessageControlDirection == EnmStandardControlDirection.Bottom ? Parent.Height - ((View)MessageControl).Height : 0; }),
                    Constraint.RelativeToParent((Parent) => { return Parent.Width; }));

                // Raising after adding draws the overlays above the content; the message control
                // is raised last, so it ends up topmost.
                rlContent.RaiseChild(LoadingControl);
                rlContent.RaiseChild((View)MessageControl);
                base.Content = rlContent;
            }
        }
        /// <summary>
        /// Wires the page's own handlers, so ProgressChanged always has at least this subscriber.
        /// </summary>
        public CustomizeXContentPage()
        {
            Dispose += CustomizeXContentPage_Dispose;
            ProgressChanged += CustomizeXContentPage_ProgressChanged;
            LayoutChanged += CustomizeXContentPage_LayoutChanged;
            PropertyChanged += CustomizeXContentPage_PropertyChanged;
            Appearing += CustomizeXContentPage_Appearing;
            Appeared += CustomizeXContentPage_Appeared;
            Shown += CustomizeXContentPage_Shown;
            NavigationPage.SetBackButtonTitle(this, "Back");
        }
        /// <summary>
        /// Cancels only a cancellable token that is not already cancelled and only when
        /// CancelTaskWhenDisappearing is set, then hides a visible message; any exception is
        /// swallowed, so raising Dispose does not throw from here.
        /// </summary>
        private void CustomizeXContentPage_Dispose(object sender, EventArgs e)
        {
            try
            {
                if (ctsForm.Token.CanBeCanceled)
                {
                    if ((!ctsForm.Token.IsCancellationRequested) && CancelTaskWhenDisappearing)
                    {
                        ctsForm.Cancel();
                    }
                }
                if (MessageControl != null)
                {
                    if (((View)MessageControl).IsVisible)
                    { ((View)MessageControl).IsVisible = false; }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// AfterFocusWhenAppearing is raised only when a focus attempt was made.
        /// </summary>
        private void CustomizeXContentPage_Shown(object sender, EventArgs e)
        {
            if (Content is MeteorLibraryPL.Interface.InterContainerControl && FocusContolWhenShown)
            {
                ModLibPublic.SubFocusFirstControl(this, (MeteorLibraryPL.Interface.InterContainerControl)Content);
                OnAfterFocusWhenAppearing();
            }
        }
        private void CustomizeXContentPage_Appeared(object sender, EventArgs e)
        {
        }
        private void CustomizeXContentPage_Appearing(object sender, EventArgs e)
        {
        }
        private void CustomizeXContentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Ignores any UserState that is not a clsProgressState. For InProgress, the text is the
        /// state text, a newline, then the percent: "Saving" at 40 shows "Saving\n40%". Otherwise
        /// the overlay is lowered and hidden.
        /// </summary>
        private void CustomizeXContentPage_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.UserState is clsProgressState)
                {
                    if (((clsProgressState)e.UserState).InProgress)
                    {
                        // The cast holds because the Content setter adds the loading control to
                        // rlContent.
                        if (LoadingControl.Parent != null) { ((CustomizeXRelativeLayout)LoadingControl.Parent).RaiseChild(LoadingControl); }
                        LoadingControl.IsVisible = true;
                        LoadingControl.LoadingPercent = e.ProgressPercentage;
                        LoadingControl.Text = ((clsProgressState)e.UserState).Text + "\n" + e.ProgressPercentage + "%";
                    }
                    else
                    {
                        if (LoadingControl.Parent != null) { ((CustomizeXRelativeLayout)LoadingControl.Parent).LowerChild(LoadingControl); }
                        LoadingControl.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// intSameObject is passed unchanged into ClickedEventArgs.
        /// </summary>
        public void OnClicked(int intSameObject)
        {
            if (ClickedEvent != null)
            {
                ClickedEvent(this, new MeteorLibraryPL.Public.ClickedEventArgs(intSameObject));
            }
        }
        public virtual void OnAppeared()
        {
            if (AppearedEvent != null)
            {
                AppearedEvent(this, null);
            }
        }
        public virtual void OnAfterFocusWhenAppearing()
        {
            if (AfterFocusWhenAppearingEvent != null)
            {
                AfterFocusWhenAppearingEvent(this, null);
            }
        }
        protected override void OnAppearing()
        {
            // A token still running from earlier work keeps the overlay visible when the page is
            // shown again.
            if (!CancelToken.IsRunning) { LoadingControl.IsVisible = false; }
            base.OnAppearing();
            // Done before the Appeared handlers, so a token cancelled on leaving is replaced before
            // new work starts.
            SubReCreateCancelToken();
            OnAppeared();
            ModLibPublic.SubStartListenShownEvent(this);
        }
        /// <summary>
        /// Only raises Disappeared; cancelling the token is left to the Dispose handler.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnDisappeared();
        }
        public virtual void OnDisappeared()
        {
            if (DisappearedEvent != null)
            {
                DisappearedEvent(this, null);
            }
        }
        public virtual void OnDispose()
        {
            if (DisposeEvent != null)
            {
                DisposeEvent(this, null);
            }
        }
        public virtual void OnScannerEnter(string varText)
        {
            if (ScannerEnterEvent != null)
            {
                ScannerEnterEvent(this, new ScannerTextEventArgs(varText));
            }
        }
        public void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs e)
        {
            if (ScreenOrientationChangedEvent != null)
            {
                ScreenOrientationChangedEvent(this, e);
            }
        }
        /// <summary>
        /// Shows the message box on a layout change if the message control has one pending;
        /// MessageControl must be a CustomizeXMessage for the cast to succeed.
        /// </summary>
        private void CustomizeXContentPage_LayoutChanged(object sender, EventArgs e)
        {
            if (((CustomizeXMessage)MessageControl).MessageShouldAppear)
            {
                ((CustomizeXMessage)MessageControl).SubShowMessageBox();
            }
        }

        private void SubRetrieveAllView()
        {
            vAllView.Clear();
            ModLibPublic.SubRetrieveAllViewInner((MeteorLibraryPL.Interface.InterContainerControl)Content, ref vAllView);
        }
        public void SubReCreateCancelToken()
        {
            // A live token is kept, so work started earlier keeps running across appearances.
            if ((ctsForm == null) || ctsForm.IsCancellationRequested) { ctsForm = new clsCustomizeCTS(); }
        }
        public void SubRaiseProgressChanged(clsProgressState cls, int i)
        {
            // i becomes ProgressPercentage and cls becomes UserState, which the page's handler
            // reads.
            EventProgressChanged(this, new ProgressChangedEventArgs(i, cls));
        }
        public void SubShowDialog(View vDialog)
        {
            // Asks any current dialog to close before a new container is built and shown; the same
            // order holds in every overload.
            SubCloseDialog();

            dlg = new CustomizeXDialogContainer(vDialog, "Confirm?");

            SubShowDialogInner();
        }
        public void SubShowDialog(CustomizeXPanel pnlContent, string varTitle, string varTrueButtonText, string varFalseButtonText, Action acTrue, Action acFalse, Action acIgnore)
        {
            SubCloseDialog();

            dlg = new CustomizeXDialogContainer(pnlContent, varTitle, varTrueButtonText, varFalseButtonText, acTrue, acFalse, acIgnore);

            SubShowDialogInner();
        }
        public void SubShowDialog(string varTitle, string varContentText, string varTrueButtonText, string varFalseButtonText, Action acTrue, Action acFalse, Action acIgnore)
        {
            SubCloseDialog();

            dlg = new CustomizeXDialogContainer(varTitle, varContentText, varTrueButtonText, varFalseButtonText, acTrue, acFalse, acIgnore);

            SubShowDialogInner();
        }
        /// <summary>
        /// One action is used for the true, false and ignore outcomes alike.
        /// </summary>
        public void SubShowDialog(CustomizeXPanel pnlContent, string varTitle, string varTrueButtonText, string varFalseButtonText, Action acAll)
        {
            SubShowDialog(pnlContent, varTitle, varTrueButtonText, varFalseButtonText, acAll, acAll, acAll);
        }
        public void SubShowDialog(string varTitle, string varContentText, string varTrueButtonText, string varFalseButtonText, Action acAll)
        {
            SubShowDialog(varTitle, varContentText, varTrueButtonText, varFalseButtonText, acAll, acAll, acAll);
        }
        /// <summary>
        /// Adds the backdrop first, then centres the dialog: x is (parent width − dialog width) / 2
        /// and the width is 80% of the device width, so a 400-wide device gives width 320 and x 40.
        /// ForceLayout lays the layout out at once, and RaiseChild keeps the dialog above the
        /// backdrop and overlays.
        /// </summary>
        private void SubShowDialogInner()
        {
            SubDisableMainScreen();
            rlContent.Children.Add(dlg,
                   Constraint.RelativeToParent((Parent) => { return (Parent.Width - dlg.Width) / 2; }),
                   Constraint.RelativeToParent((Parent) => { return (Parent.Height - dlg.Height) / 2; }),
                   Constraint.RelativeToParent((Parent) => { return ModLibPublic.FntDeviceWidth() * 0.8; }));
            rlContent.ForceLayout();
            rlContent.RaiseChild(dlg);
        }
        private void SubDisableMainScreen()
        {
            rlContent.Children.Add(pnlBackDrop, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) =>
            {
                return parent.Width;
            }), Constraint.RelativeToParent((parent) =>
            {
                return parent.Height;
            }));
        }
        public void SubEnableMainScreen()
        {
            rlContent.Children.Remove(pnlBackDrop);
        }

        /// <summary>
        /// dlg keeps its reference after closing, so the dialog counts as open only while it is
        /// still a child of MainLayout.
        /// </summary>
        public bool IsDialogOpen => (dlg != null) && (MainLayout.Children.IndexOf(dlg) != -1);

        public void SubCloseDialog()
        {
            if (dlg != null)
            {
                dlg.SubCloseDialog();
            }
        }
        public void OnTouchOutSide()
        {
            if (TouchOutSideEvent != null)
            { TouchOutSideEvent(this, new EventArgs()); }
        }
        public void OnShown()
        {
            // The count is incremented even when no Shown handler is attached.
            ShowHowManyTime += 1;
            if (ShownEvent != null)
            {
                ShownEvent(this, new ShownEventArgs(ShowHowManyTime));
            }
        }
        /// <summary>
        /// Only the Yes action is set. It saves the GCM subscription, deletes from the Login table,
        /// then replaces MainPage with a new NavigationPage rooted at pgLogin. The catch covers
        /// only building the dialog, because the action runs later.
        /// </summary>
        public void SubLogout(CustomizeXContentPage pgLogin)
        {
            try
            {
                SubShowDialog("Logout Confirm?", "Are you sure?", "Yes", "No", () =>
                {
                    MeteorGeneralXF.Public.ModGenPub.SubSaveGCMSubscription(this, true);
                    MeteorLibraryPL.Public.ModLibVariable.SQLiteDatabase.SubProcessData(EnmQueryType.DELETE, "Login", null);

                    Application.Current.MainPage = new NavigationPage(pgLogin);
                }, null, null);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true);
            }
        }
        /// <summary>
        /// Only the Yes action is set; the catch covers building the dialog, not the later exit
        /// call.
        /// </summary>
        public void SubExitApp()
        {
            try
            {
                SubShowDialog("Exit Confirm?", "Are you sure?", "Yes", "No", () =>
                {
                    MeteorLibraryPL.Public.ModLibPublic.SubExitApplication();
                }, null, null);
            }
            catch (Exception ex)
            {
                MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Danger, true);
            }
        }

        /// <summary>
        /// Returning true stops the platform's own back handling. The pop runs later on the main
        /// thread, and the alert is shown only when the token is running, because the condition
        /// short-circuits.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if ((PopAsyncWhenBackButtonPressed) && (!CancelToken.IsRunning || (CancelToken.IsRunning && await DisplayAlert("Confirm?", "Process still in progress, are you sure cancel and leave the page?", "Yes", "No"))))
                {
                    await Navigation.PopAsync();
                }
            });

            return true;
        }
    }
}
