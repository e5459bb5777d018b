/*
 * Builds a tab control as a vertical stack with three parts: a header strip of buttons inside a
 * horizontal scroll view, an optional ad view, and a body panel that shows one page view at a
 * time. TabPages drives the header: its CollectionChanged handler creates and removes header
 * buttons. Button clicks, body swipes and the public move methods all end in SubSwitchTab with a
 * relative step. SubSwitchTab deselects and hides the current page. SubSwitchToTab then wraps the
 * new index, styles and shows the target page, adds its view to the body on first visit, scrolls
 * the header, focuses the page's first control and raises TabPageChanged. intTabIndex is the
 * shared selection state, and the first selection waits until the hosting content page has
 * appeared.
 */
using MeteorLibraryPL.Public;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static MeteorLibraryPL.Public.ModLibVariable;

namespace MeteorGeneralXF.CustomControl
{
    public class CustomizeXTabControl : CustomizeXPanel, MeteorLibraryPL.Interface.InterTabControl
    {
        /// <summary>
        /// Header button colours are applied when a button is added and on every switch, so
        /// changing one only shows on an existing button once that button is next selected or
        /// deselected.
        /// </summary>
        private Color clrTabHeaderButtonTextColor;
        private Color clrTabHeaderButtonBackgroundColor;
        private Color clrTabHeaderButtonSelectedTextColor;
        private Color clrTabHeaderButtonSelectedBackgroundColor;

        /// <summary>
        /// Index into TabPages of the shown page; it stays -1 until the first switch, which is why
        /// SelectedTabPage returns null and the Appeared handler knows to select the first page.
        /// </summary>
        private int intTabIndex = -1;
        /// <summary>
        /// Read only when a page view has just been added to the body; when true, focus moves to
        /// the first control inside that page.
        /// </summary>
        private bool blnFocusContolWhenAppering = true;

        /// <summary>
        /// Wraps the header scroll view; HeaderBounds and IsShowTabHeader act on this panel.
        /// </summary>
        private CustomizeXPanel pnlTabHeaderContainer = new CustomizeXPanel() { Theme = EnmThemeOption.ControlField };

        private CustomizeXPanel pnlTabHeader = new CustomizeXPanel() { VerticalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal, BaseID = "pnlTabHeader", Spacing = 0 };
        /// <summary>
        /// Page views are appended here lazily, the first time each page is shown, and are hidden
        /// rather than removed when another page is selected.
        /// </summary>
        private CustomizeXPanel pnlTabBody = new CustomizeXPanel() { VerticalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical, BaseID = "pnlTabBody", Spacing = 1 };

        /// <summary>
        /// A header button's position in pnlTabHeader matches its page's index here at the moment
        /// the page was added.
        /// </summary>
        private ObservableCollection<Public.CustomizeXTabPagesCollection> pnlTabBodyList = new ObservableCollection<Public.CustomizeXTabPagesCollection>();

        /// <summary>
        /// Handles what happen when user click on the ads control
        /// </summary>
        public CustomizeXCheckBox AdsControl { get; } = new CustomizeXCheckBox() { IsToggled = false, DatabaseFieldName = "blnIsAdsClick" };

        /// <summary>
        /// Builds the normal layout first, then places the ad view at child index 1, between the
        /// header container at 0 and the body, which moves to 2.
        /// </summary>
        public CustomizeXTabControl(bool blnEnableAds) : this()
        {
            if (blnEnableAds)
            {
                CustomizeXGoogleAdsView vAdsView = Public.ModGenPub.FntGenerateAdsView();
                // Closing the ad toggles AdsControl so code watching that check box can react; an
                // error is shown as a warning on the parent page instead of leaving the event
                // handler.
                vAdsView.AdClosed += (s, e) =>
                {
                    try
                    {
                        AdsControl.IsToggled = true;
                    }
                    catch (Exception ex)
                    {
                        ModLibPublic.ParentContentPage(this).MessageControl.SubSetMessage("Warning", ex.Message, EnmMessageType.Warning, true);
                    }
                };
                base.Children.Insert(1, vAdsView);
            }
        }

        public CustomizeXTabControl()
        {
            // The handler is attached to the collection present at construction.
            nccTabpages = TabPages;
            nccTabpages.CollectionChanged += NccTabpages_CollectionChanged;
            this.Spacing = -1;
            this.Orientation = StackOrientation.Vertical;
            this.BaseID = "tctTabControl";
            svTabHeader = new CustomizeXScrollView()
            {
                Orientation = ScrollOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = pnlTabHeader,
            };
            pnlTabHeaderContainer.Children.Add(svTabHeader);
            base.Children.Add(pnlTabHeaderContainer); //have to add first, let the ads under it
            base.Children.Add(pnlTabBody);
            pnlTabBody.SwipeLeftRightDistance = Device.OnPlatform<int>(iOS: 100, Android: 300, WinPhone: 0); //when swipe for it to react
            pnlTabBody.SwipeUpDowntDistance = Device.OnPlatform<int>(iOS: 100, Android: 300, WinPhone: 0); //when swipe for it to react
            // Swiping left or down moves forward one page and swiping right or up moves back one,
            // each only if the current page's SwipeBehaviour allows that axis.
            pnlTabBody.SwipeLeft += PnlTabBody_SwipeLeft;
            pnlTabBody.SwipeRight += PnlTabBody_SwipeRight;
            pnlTabBody.SwipeUp += PnlTabBody_SwipeUp;
            pnlTabBody.SwipeDown += PnlTabBody_SwipeDown;
        }

        /// <summary>
        /// Defers the first selection until the content page appears, by waiting for the relative
        /// layout parent to be placed in a CustomizeXContentPage and hooking that page's Appeared
        /// event. Other parent arrangements get no automatic selection.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            //let the matter appering first before switch
            if (this.Parent is CustomizeXRelativeLayout)
            {
                (this.Parent as CustomizeXRelativeLayout).ParentSet += (s, e) =>
                {
                    if (((CustomizeXRelativeLayout)s).Parent is CustomizeXContentPage)
                    {
                        ((CustomizeXContentPage)((CustomizeXRelativeLayout)s).Parent).Appeared += (s2, e2) =>
                        {
                            // A step of 1 from -1 lands on index 0, the first page; skipped if a
                            // page is already chosen or the list is empty.
                            if (intTabIndex == -1 && TabPages.Count > 0)
                            {
                                SubSwitchTab(1);
                            }
                        };
                    }
                };
            }
        }

        /// <summary>
        /// Forwards to a private event so that only this class raises it, through
        /// SubInvokeTabPageChanged.
        /// </summary>
        public event TabPageChangedEvenHandler TabPageChanged
        {
            add { EventTabPageChanged += value; }
            remove { EventTabPageChanged -= value; }
        }
        private event TabPageChangedEvenHandler EventTabPageChanged;

        public bool FocusContolWhenAppering
        {
            get { return blnFocusContolWhenAppering; }
            set { blnFocusContolWhenAppering = value; }
        }

        /// <summary>
        /// The header backgound colour.
        /// </summary>
        public Color TabHeaderBackgroundColor
        {
            get { return pnlTabHeader.BackgroundColor; }
            set { pnlTabHeader.BackgroundColor = value; }
        }

        /// <summary>
        /// The body backgound colour.
        /// </summary>
        public Color TabBodyBackgroundColor
        {
            get { return pnlTabBody.BackgroundColor; }
            set { pnlTabBody.BackgroundColor = value; }
        }

        /// <summary>
        /// The header button backgound colour.
        /// </summary>
        public Color TabHeaderButtonBackgroundColor
        {
            get { return clrTabHeaderButtonBackgroundColor; }
            set { clrTabHeaderButtonBackgroundColor = value; }
        }

        /// <summary>
        /// The header selected button backgound colour.
        /// </summary>
        public Color TabHeaderButtonSelectedBackgroundColor
        {
            get { return clrTabHeaderButtonSelectedBackgroundColor; }
            set { clrTabHeaderButtonSelectedBackgroundColor = value; }
        }

        /// <summary>
        /// The header button text colour.
        /// </summary>
        public Color TabHeaderButtonTextColor
        {
            get { return clrTabHeaderButtonTextColor; }
            set { clrTabHeaderButtonTextColor = value; }
        }

        /// <summary>
        /// The header selected button text colour.
        /// </summary>
        public Color TabHeaderButtonSelectedTextColor
        {
            get { return clrTabHeaderButtonSelectedTextColor; }
            set { clrTabHeaderButtonSelectedTextColor = value; }
        }

        /// <summary>
        /// All the pages
        /// </summary>
        public ObservableCollection<Public.CustomizeXTabPagesCollection> TabPages
        {
            get { return pnlTabBodyList; }
            set { pnlTabBodyList = value; }
        }

        private INotifyCollectionChanged nccTabpages;
        private CustomizeXScrollView svTabHeader;

        /// <summary>
        /// The rectangle of the header.
        /// </summary>
        public Rectangle HeaderBounds
        {
            // Covers the header container only, not the ad view below it.
            get { return pnlTabHeaderContainer.Bounds; }
        }

        /// <summary>
        /// Show or hide the tab header.
        /// </summary>
        public bool IsShowTabHeader
        {
            get { return pnlTabHeaderContainer.IsVisible; }
            // Hides both the container and the scroll view; the getter reads only the container.
            set
            {
                pnlTabHeaderContainer.IsVisible = value;
                svTabHeader.IsVisible = value;
            }
        }

        /// <summary>
        /// The selected page in the tab control.
        /// </summary>
        public Public.CustomizeXTabPagesCollection SelectedTabPage
        {
            get
            {
                // Returns null before the first switch; otherwise the page is read straight from
                // TabPages by index.
                if (intTabIndex >= 0)
                {
                    return TabPages[intTabIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Only Add and Remove are handled, so replacing, moving or clearing pages leaves the
        /// header buttons as they were.
        /// </summary>
        private void NccTabpages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Public.CustomizeXTabPagesCollection itmTabPages in e.NewItems)
                {
                    ((CustomizeXButton)itmTabPages.TabHeaderButton).BackgroundColor = TabHeaderButtonBackgroundColor;
                    ((CustomizeXButton)itmTabPages.TabHeaderButton).TextColor = TabHeaderButtonTextColor;
                    // Inserting at the page's index keeps header order in step with page order;
                    // for example, a page inserted at 1 gets the second button.
                    pnlTabHeader.Children.Insert(TabPages.IndexOf(itmTabPages), (CustomizeXButton)itmTabPages.TabHeaderButton);
                    ((CustomizeXButton)itmTabPages.TabHeaderButton).Clicked += (s, eb) =>
                    {
                        // The click passes the distance from the current page, not an absolute
                        // index. With tab 3 shown, clicking tab 1 gives -2 and SubSwitchToTab
                        // lands on 1; clicking the shown tab does nothing.
                        if (pnlTabBodyList.IndexOf(itmTabPages) - intTabIndex != 0)
                        {
                            SubSwitchTab(pnlTabBodyList.IndexOf(itmTabPages) - intTabIndex);
                        }
                    };
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Public.CustomizeXTabPagesCollection itmTabPages in e.OldItems)
                {
                    // Only the header button goes; a page view already added to the body stays in
                    // it.
                    pnlTabHeader.Children.Remove((CustomizeXButton)itmTabPages.TabHeaderButton);
                }
            }
        }

        private void PnlTabBody_SwipeUp(object sender, EventArgs e)
        {
            // UpDown or All enables vertical swipes; swiping up steps back one page.
            if (TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.UpDown || TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.All)
            {
                SubSwitchTab(-1);
            }
        }

        private void PnlTabBody_SwipeRight(object sender, EventArgs e)
        {
            // LeftRight or All enables horizontal swipes; swiping right steps back one page.
            if (TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.LeftRight || TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.All)
            {
                SubSwitchTab(-1);
            }
        }

        private void PnlTabBody_SwipeDown(object sender, EventArgs e)
        {
            if (TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.UpDown || TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.All)
            {
                SubSwitchTab(1);
            }
        }

        private void PnlTabBody_SwipeLeft(object sender, EventArgs e)
        {
            if (TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.LeftRight || TabPages[intTabIndex].SwipeBehaviour == EnmTabControlSwipeBehaviour.All)
            {
                SubSwitchTab(1);
            }
        }

        /// <summary>
        /// Change tab from the given view object.
        /// </summary>
        /// <param name="vChange">The view of the page to show</param>
        public void SubChangeTabTo(View vChange)
        {
            // Falls back to 0 when no page holds vChange, so an unknown view switches to the first
            // page; if several pages match, the last one wins.
            int intIndex = 0;
            foreach (var itmTabPages in pnlTabBodyList)
            {
                if (itmTabPages.View == vChange)
                {
                    intIndex = pnlTabBodyList.IndexOf(itmTabPages);
                }
            }
            // Turned into a relative step; for example, target 1 with page 3 shown gives -2.
            SubSwitchTab(intIndex - intTabIndex);
        }

        /// <summary>
        /// Changes the tab on the default tab control and the border to the next tab
        /// </summary>
        public void SubMoveNextTab()
        {
            try
            {
                // Past the last page this wraps to the first.
                SubSwitchTab(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Changes the tab on the default tab control and the border to the previous tab
        /// </summary>
        public void SubBackForwardTab()
        {
            try
            {
                // Before the first page this wraps to the last.
                SubSwitchTab(-1);
            }
            catch (Exception)
            {
                throw;
            }
         }

        private void SubSwitchTab(int intMoveStep)
        {
            // The old page must be deselected before intTabIndex moves, because
            // SubRemoveCurrentTab reads the current index.
            SubRemoveCurrentTab();
            SubSwitchToTab(intMoveStep);
        }

        private void SubInvokeTabPageChanged(int intPrevTabIndex)
        {
            if (EventTabPageChanged != null)
            {
                // The previous page is null on the first selection; otherwise both old and new
                // pages are looked up in TabPages by index.
                EventTabPageChanged(this, new TabPageChangedEventArgs(intPrevTabIndex == -1 ? null : TabPages[intPrevTabIndex], TabPages[intTabIndex]));
            }
        }

        private void SubRemoveCurrentTab()
        {
            // The bounds check makes this do nothing at -1, when no page has been shown yet.
            if (intTabIndex < pnlTabBodyList.Count && intTabIndex >= 0)
            {
                var vTabPage = pnlTabBodyList[intTabIndex];
                (vTabPage.TabHeaderButton as CustomizeXButton).TextColor = TabHeaderButtonTextColor;
                (vTabPage.TabHeaderButton as CustomizeXButton).BackgroundColor = TabHeaderButtonBackgroundColor;
                (vTabPage.TabHeaderButton as CustomizeXButton).Opacity = 0.5;
                vTabPage.View.IsVisible = false;
            }
        }

        /// <summary>
        /// Requires at least one page, since the target page is read by index after wrapping. Being
        /// async void, it returns to its caller as soon as the first await yields.
        /// </summary>
        private async void SubSwitchToTab(int intMoveStep)
        {
            int intPrevTabIndex = intTabIndex;
            intTabIndex += intMoveStep;
            // Wrapping jumps to the ends rather than using a modulus. With 3 pages, 2 + 1 = 3
            // becomes 0, and 0 - 2 = -2 becomes 2, the last page.
            if (intTabIndex > pnlTabBodyList.Count - 1)
            {
                intTabIndex = 0;
            }
            else if (intTabIndex < 0)
            {
                intTabIndex = pnlTabBodyList.Count - 1;
            }

            // BeginInvokeOnMainThread queues the styling on the UI thread, so this await can
            // finish before the button is highlighted and the view shown.
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var vTabPage = pnlTabBodyList[intTabIndex];
                    (vTabPage.TabHeaderButton as CustomizeXButton).TextColor = TabHeaderButtonSelectedTextColor;
                    (vTabPage.TabHeaderButton as CustomizeXButton).BackgroundColor = TabHeaderButtonSelectedBackgroundColor;
                    (vTabPage.TabHeaderButton as CustomizeXButton).Opacity = 1;
                    vTabPage.View.IsVisible = true;
                });
            });

            bool blnIsJustAdd = false;
            // On the first visit to a page, its view joins the body now, and blnIsJustAdd triggers
            // the focus step below.
            if (pnlTabBody.Children.IndexOf(pnlTabBodyList[intTabIndex].View) == -1)
            {
                pnlTabBody.Children.Add(pnlTabBodyList[intTabIndex].View);
                blnIsJustAdd = true;
            }

            //avoid scroll to when page appear, but only allow scrolling to when tap button, and the tapped button will always visible
            if (intPrevTabIndex != -1)
            {
                await svTabHeader.ScrollToAsync((CustomizeXButton)pnlTabBodyList[intTabIndex].TabHeaderButton, ScrollToPosition.Center, false);
            }

            if (blnIsJustAdd && FocusContolWhenAppering)
            {
                // The page view must implement InterContainerControl for this cast.
                ModLibPublic.SubFocusFirstControl(Public.ModGenPub.ParentPage(this), (MeteorLibraryPL.Interface.InterContainerControl)pnlTabBodyList[intTabIndex].View);
            }
            // Raised last, after the view has been added, scrolled to and focused.
            SubInvokeTabPageChanged(intPrevTabIndex);
        }

        /// <summary>
        /// Searches each page view in TabPages order, including views not yet added to the body. A
        /// page whose own BaseID matches is returned; otherwise container pages are searched
        /// through their own FntFindControlByID. The first hit wins, and null means no match.
        /// </summary>
        public View FntFindControlByID(string varBaseID)
        {
            View vControl = null;
            foreach (var itmTabPage in this.TabPages)
            {
                View vChild = itmTabPage.View;

                if (vChild is MeteorLibraryPL.Interface.InterBaseControl && ((MeteorLibraryPL.Interface.InterBaseControl)vChild).BaseID == varBaseID)
                {
                    return vChild;
                }
                if (vChild is MeteorLibraryPL.Interface.InterContainerControl)
                {
                    vControl = ((MeteorLibraryPL.Interface.InterContainerControl)vChild).FntFindControlByID(varBaseID);
                    if (vControl != null)
                    {
                        return vControl;
                    }
                }
            }
            return vControl;
        }
    }
}
