/*
 * Builds a side-menu page whose content is a grouped ListView: a header with a background, an
 * avatar and the user's name, then group headers and item rows bound to SideMenuGroup and
 * SideMenuItem. The ListView's ItemsSource is a List<SideMenuGroup>, and the add, remove and find
 * helpers all cast it back to that type and change it in place. For non-admins the constructor
 * removes the Demo item. Each time the page appears it refreshes the name and starts two polling
 * loops; each waits for logged-in state, then one saves a GCM subscription and the other retrieves
 * general info. Overridable generator methods let subclasses replace the header, the templates and
 * the data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ImageCircle.Forms.Plugin.Abstractions;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using PROJECT2010XF.Pages.Setting;
using Xamarin.Forms;

namespace PROJECT2010XF.Pages
{
    public class FrmSideMenu : CustomizeXContentPage
    {
        /// <summary>
        /// Only FntGenerateMenuHeader assigns this; if a subclass overrides the header without
        /// setting it, it stays null and the Appeared handler skips the refresh.
        /// </summary>
        private CustomizeXLabel txtUserNm;

        /// <summary>
        /// ItemsSource must stay a List&lt;SideMenuGroup&gt;, because every helper below casts it
        /// back with "as" and iterates or changes the result.
        /// </summary>
        public ListView Menu { get; set; }

        // Events
        public event EventHandler NavigateToUserProfile = (sender, e) => { };

        /// <summary>
        /// FntGenerateMenuListView is virtual and called here, so a subclass override runs before
        /// the subclass's own constructor body and cannot rely on state that body sets.
        /// </summary>
        public FrmSideMenu()
        {
            // Hide the navigation bar
            NavigationPage.SetHasNavigationBar(this, false);

            Title = "Menu";
            Icon = "menu.png";
            NavigationPage.SetHasBackButton(this, true);
            PopAsyncWhenBackButtonPressed = false;
            BackgroundColor = Color.Transparent;

            // Initialize ListView
            Menu = FntGenerateMenuListView();

            // Manipulate Menu element according to User's Level
            if (!ModLibVariable.IsAdmin)
            {
                // Requires the first group to contain an item whose TargetType is frmDemo;
                // indexing [0] on an empty result throws.
                var smGeneral = ((List<SideMenuGroup>) Menu.ItemsSource)[0];
                SideMenuItem smDemoMenu =
                    (from m in smGeneral where m.TargetType == typeof (frmDemo) select m).ToList()[0];
                smGeneral.Remove(smDemoMenu);
            }

            // Set the current ListView
            var stlLayout = new CustomizeXPanel
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            FocusContolWhenShown = false;

            stlLayout.Children.Add(Menu);
            Content = stlLayout;

            // Appeared fires on every appearance, so the username refresh and both polling loops
            // restart each time.
            Appeared += FrmSideMenu_Appeared;
        }

        // event handler
        private void FrmSideMenu_Appeared(object sender, EventArgs e)
        {
            // Refresh the username every time the side menu gets appeared
            if (txtUserNm != null)
            {
                // Re-reads the name from the first UserInfo entry, so the label follows changes
                // made after the header was built.
                txtUserNm.Text = (string) ModLibVariable.UserInfo[0]["varUserNm"];
            }

            /* Delay 3 seconds to Subscribe to GCM IF User is logged in and SideMenu is called by CustomizeXMasterDetailPage */
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Any exception from the wait or the subscription call is caught and discarded, so
                // nothing reaches the UI.
                try
                {
                    // If user NOT log in yet, wait until logged in
                    do
                        await Task.Delay(3000);
                    // do-while always waits at least 3 s, then repeats every 3 s until UserInfo
                    // exists and MainPage is a CustomizeXMasterDetailPage whose Master is a
                    // CustomizeXContentPage; there is no upper bound on the wait.
                    while (
                        !(ModLibVariable.UserInfo != null && Application.Current.MainPage != null &&
                          (Application.Current.MainPage is CustomizeXMasterDetailPage &&
                           ((CustomizeXMasterDetailPage) Application.Current.MainPage).Master is
                               CustomizeXContentPage)));
                    CustomizeXContentPage cpPage =
                        (CustomizeXContentPage) ((CustomizeXMasterDetailPage) Application.Current.MainPage).Master;
                    // Passes the master-detail page's Master, which is not necessarily this
                    // instance.
                    ModGenPub.SubSaveGCMSubscription(cpPage, false);
                }
                catch (Exception)
                {
                }
            });

            // Retrieve general info once the user is logged in
            SubRetrieveGeneralInfo();
        }

        /// <summary>
        /// Same wait as the subscription loop but polled every 5 s. Because it is started from
        /// Appeared, each appearance queues another retrieval.
        /// </summary>
        private void SubRetrieveGeneralInfo()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // If user NOT log in yet, wait until logged in
                    do
                        await Task.Delay(5000);
                    while (
                        !(ModLibVariable.UserInfo != null && Application.Current.MainPage != null &&
                          (Application.Current.MainPage is CustomizeXMasterDetailPage &&
                           ((CustomizeXMasterDetailPage) Application.Current.MainPage).Master is
                               CustomizeXContentPage)));

                    // Uses the stored user ID and password and this page;
                    // SubRetrieveGeneralInfoExtra is awaited only after this finishes, so
                    // subclasses can rely on general info being loaded.
                    await
                        ModGenPub.SubRetrieveGeneralInfo(ModLibVariable.charUserID, ModLibVariable.charPassword,
                            this, true);
                    await SubRetrieveGeneralInfoExtra();
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Hook that returns a completed task; subclasses override it to load more data, and
        /// anything it throws is discarded by the caller's catch.
        /// </summary>
        public virtual async Task SubRetrieveGeneralInfoExtra()
        {
        }

        // Sub to add menu 
        // eg: SubAddMenu(new SideMenuItem() { Title = "About", IconSource = FontAwesome.FAUsers, TargetType = typeof(frmAboutUs), IconColor = MeteorColor.Info }, "Miscellaneous");
        public void SubAddMenu(SideMenuItem miAdd, string varGroupNm, int intInsertIndex = -1)
        {
            try
            {
                // The duplicate check compares titles across all groups, ignoring case; a
                // duplicate is skipped without any error.
                if (FntIsMenuExist(miAdd.Title) == false)
                {
                    // On iOS the ListView is detached before the change and reattached afterwards;
                    // on other platforms the group, an ObservableCollection, changes in place.
                    List<SideMenuGroup> ssmGroup = Menu.ItemsSource as List<SideMenuGroup>;

                    // Detach the list on iOS before adding a new child
                    Device.OnPlatform(() => { Menu.ItemsSource = null; });

                    // pos ends at the last group whose title matches ignoring case, e.g. groups
                    // "Main" and "Miscellaneous" with "miscellaneous" give pos 1; with no match
                    // the item is not added.
                    int pos = -1;
                    foreach (SideMenuGroup sm in ssmGroup)
                    {
                        if (sm.Title.ToLower() == varGroupNm.ToLower())
                            pos = ssmGroup.IndexOf(sm);
                    }
                    if (pos >= 0)
                    {
                        // -1 appends; any other index must be between 0 and the group's count, or
                        // Insert throws ArgumentOutOfRangeException.
                        if (intInsertIndex == -1)
                        {
                            ssmGroup[pos].Add(miAdd);
                        }
                        else
                        {
                            ssmGroup[pos].Insert(intInsertIndex, miAdd);
                        }
                    }

                    // Reattach the list on iOS
                    Device.OnPlatform(() => { Menu.ItemsSource = ssmGroup; });
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// The outer List raises no change notifications, so ItemsSource is cleared and reassigned
        /// on every platform to make the ListView rebuild. The existence check here matches titles
        /// case-sensitively, unlike SubAddMenu.
        /// </summary>
        public void SubAddGroup(SideMenuGroup mgAdd, int intInsertIndex = -1)
        {
            try
            {
                if (FntIsGroupExist(mgAdd.Title) == false)
                {
                    List<SideMenuGroup> ssmGroup = Menu.ItemsSource as List<SideMenuGroup>;
                    Menu.ItemsSource = null;
                    if (intInsertIndex == -1)
                    {
                        ssmGroup.Add(mgAdd);
                    }
                    else
                    {
                        // The index must be between 0 and the number of groups.
                        ssmGroup.Insert(intInsertIndex, mgAdd);
                    }
                    Menu.ItemsSource = ssmGroup;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the first group whose title matches exactly; does nothing if none matches.
        /// </summary>
        public void SubRemoveGroup(string varTitle)
        {
            try
            {
                if (FntIsGroupExist(varTitle))
                {
                    List<SideMenuGroup> ssmGroup = Menu.ItemsSource as List<SideMenuGroup>;
                    Menu.ItemsSource = null;
                    // The FntIsGroupExist guard guarantees at least one match, so [0] succeeds.
                    var assmFound = (from s in ssmGroup where s.Title == varTitle select s).ToList()[0];
                    ssmGroup.Remove(assmFound);
                    Menu.ItemsSource = ssmGroup;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool FntIsGroupExist(string varGroupNm)
        {
            return FntFindGroup(varGroupNm) != null;
        }

        public bool FntIsMenuExist(string varMenuNm)
        {
            return FntFindMenu(varMenuNm) != null;
        }

        /// <summary>
        /// Returns the first group whose title matches exactly, case-sensitively, or null.
        /// </summary>
        public SideMenuGroup FntFindGroup(string varGroupNm)
        {
            foreach (SideMenuGroup grp in Menu.ItemsSource as List<SideMenuGroup>)
            {
                if (grp.Title == varGroupNm)
                    return grp;
            }
            return null;
        }

        /// <summary>
        /// Returns the first item in group order whose title matches ignoring case, or null; every
        /// item title must be non-null for ToLower.
        /// </summary>
        public SideMenuItem FntFindMenu(string varMenuNm)
        {
            foreach (SideMenuGroup grp in Menu.ItemsSource as List<SideMenuGroup>)
            {
                foreach (SideMenuItem mi in grp)
                {
                    if (mi.Title.ToLower() == varMenuNm.ToLower())
                        return mi;
                }
            }
            return null;
        }

        /// <summary>
        /// Lays out a 5-column grid (10, 70, 5, star, 10) and 3 rows (top padding, 70, 5); the
        /// avatar sits in column 1 and the name in column 3, both on row 1.
        /// </summary>
        protected virtual View FntGenerateMenuHeader()
        {
            var gdNew = new Grid()
            {
                BackgroundColor = ModGenPub.MeteorColor.WindowBackground
            };

            gdNew.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10) });
            gdNew.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(70) });
            gdNew.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(5) });
            gdNew.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            gdNew.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10) });

            // For Android, add 25 more to height request to avoid covering the status bar
            Device.OnPlatform(() =>
            {
                // iOS gets a fixed 20-unit top row.
                gdNew.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20) });
            }, () =>
            {
                double rqHeight = 0;
                // The OS version string must parse as a whole number; at 23 or higher the top row
                // is 5 + 25 = 30 units, otherwise 5.
                if (int.Parse(DependencyService.Get<InterDevice>().GetOSVersion()) >= 23)
                    rqHeight = 25;
                gdNew.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5 + rqHeight) });
            });

            gdNew.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(70) });

            gdNew.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5) });

            CustomizeXPictureBox picBackground = new CustomizeXPictureBox()
            {
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.Fill,
                Source = "bg_fade.png"
            };

            // Reads UserInfo[0] when the header is built, so user info must already be loaded when
            // the page is constructed.
            txtUserNm = new CustomizeXLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = (string)ModLibVariable.UserInfo[0]["varUserNm"], Theme = ModLibVariable.EnmThemeOption.Title
            };

            var profileimage = new CircleImage()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFill,
                WidthRequest = 70,
                HeightRequest = 70,
                Source = "avatar.png"
            };

            // Create a tapGestureRecognizer to call NavigateToUserProfile event
            var tgrLink = new TapGestureRecognizer();
            // One recognizer serves both the avatar and the name; sender is whichever view was
            // tapped.
            tgrLink.Tapped += (sender, e) => NavigateToUserProfile.Invoke(sender, e);

            txtUserNm.GestureRecognizers.Add(tgrLink);

            profileimage.GestureRecognizers.Add(tgrLink);

            // The spans use the final counts, 5 columns and 3 rows, because all definitions were
            // added above.
            Grid.SetColumnSpan(picBackground, gdNew.ColumnDefinitions.Count);
            Grid.SetRowSpan(picBackground, gdNew.RowDefinitions.Count);

            // Added first, so the background is drawn beneath the avatar and name.
            gdNew.Children.Add(picBackground);
            gdNew.Children.Add(profileimage, 1, 1);
            gdNew.Children.Add(txtUserNm, 3, 1);

            return gdNew;
        }

        /// <summary>
        /// Builds the header before assigning items; GroupDisplayBinding reads each SideMenuGroup's
        /// Title.
        /// </summary>
        protected virtual ListView FntGenerateMenuListView()
        {
            // Initial Style for "Vertical"
            var mylist = new ListView
            {
                BackgroundColor = ModGenPub.MeteorColor.WindowBackground,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorColor = Color.Transparent,
                Header = FntGenerateMenuHeader(),
                GroupDisplayBinding = new Binding("Title"),
            };

            // Source of data items.
            // Main items to be displayed
            //Customize Group
            mylist.ItemsSource = FntGenerateMenuListData();

            // Define template for displaying each item.

            // Define template for each Group
            mylist.GroupHeaderTemplate = new DataTemplate(FntGenerateMenuGroupTemplate);

            // Define template for each Item
            mylist.ItemTemplate = new DataTemplate(FntGenerateMenuItemTemplate);

            // Enabled Grouping for ListView
            mylist.IsGroupingEnabled = true;
            // Rows size to their themed content instead of a fixed height.
            mylist.HasUnevenRows = true;

            return mylist;
        }

        /// <summary>
        /// Binds to the SideMenuGroup itself: Title as the text and IconColor, Primary by default,
        /// as the text color.
        /// </summary>
        protected virtual ViewCell FntGenerateMenuGroupTemplate()
        {
            var sltext = new CustomizeXLabel
            {
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.Title,
            };
            sltext.SetBinding(Label.TextProperty, "Title");
            sltext.SetBinding(Label.TextColorProperty, "IconColor");

            CustomizeXPanel lyHeader = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.MenuGroupPanel,
                Children = { sltext },
            };

            return new ViewCell
            {
                View = lyHeader
            };
        }

        /// <summary>
        /// The icon text is bound to IconSource and shown in the FontAwesome font; the fixed
        /// GrayDark color is replaced by the IconColor binding.
        /// </summary>
        protected virtual ViewCell FntGenerateMenuItemTemplate()
        {
            // Icon Label's Font Awesome Label for Preview
            CustomizeXLabel clIcon = new CustomizeXLabel()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = ModGenPub.MeteorColor.GrayDark,
                FontFamily = FontAwesome.FontFamily,
                WidthRequest = 30,
                FontSize = 20,
                Theme = ModLibVariable.EnmThemeOption.MenuItemIcon
            };

            clIcon.SetBinding(Label.TextProperty, "IconSource");
            clIcon.SetBinding(Label.TextColorProperty, "IconColor");

            // Title Label
            CustomizeXLabel lblTitle = new CustomizeXLabel()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Theme = ModLibVariable.EnmThemeOption.MenuItemLabel
            };
            lblTitle.SetBinding(Label.TextProperty, "Title");

            CustomizeXPanel stlMenu = new CustomizeXPanel
            {
                Orientation = StackOrientation.Horizontal,
                Theme = ModLibVariable.EnmThemeOption.MenuItemPanel,
                Children = { clIcon, lblTitle },
            };

            return new ViewCell { View = stlMenu };
        }

        /// <summary>
        /// One group at index 0 with six items, matching the constructor's [0] lookup; Demo is the
        /// item it removes for non-admins.
        /// </summary>
        protected virtual List<SideMenuGroup> FntGenerateMenuListData()
        {
            var groups = new List<SideMenuGroup>();

            var smgGeneral = new SideMenuGroup("Miscellaneous")
            {
                new SideMenuItem() {Title = "About", IconSource = FontAwesome.FAUsers, TargetType = typeof (frmAboutUs),IconColor = ModGenPub.MeteorColor.GrayDark },
                new SideMenuItem() {Title = "Company Profile", IconSource = FontAwesome.FABuilding, TargetType = typeof (frmCompanyProfile),IconColor = ModGenPub.MeteorColor.GrayDark },
                new SideMenuItem() {Title = "Demo", IconSource = FontAwesome.FABuilding, TargetType = typeof (frmDemo),IconColor = ModGenPub.MeteorColor.GrayDark },
                new SideMenuItem() {Title = "Settings", IconSource = FontAwesome.FAGears, TargetType = typeof(FrmSetting),IconColor = ModGenPub.MeteorColor.GrayDark },
                new SideMenuItem() {Title = "Logout", IconSource = FontAwesome.FASignOut, TargetType = typeof(FrmLogin),IconColor = ModGenPub.MeteorColor.Danger },
                new SideMenuItem() {Title = "Exit", IconSource = FontAwesome.FASignOut, TargetType = typeof(FrmLogin),IconColor = ModGenPub.MeteorColor.Danger },
            };
            groups.Add(smgGeneral);

            return groups;
        }
    }

    /// <summary>
    /// Serves as both the group's header data and its list of items, which the grouped ListView
    /// enumerates.
    /// </summary>
    public class SideMenuGroup : ObservableCollection<SideMenuItem>
    {
        public string Title { get; set; }
        /// <summary>
        /// Used as the group header's text color unless the two-argument constructor supplies
        /// another.
        /// </summary>
        public Color IconColor { get; set; } = ModGenPub.MeteorColor.Primary;

        public SideMenuGroup(string varTitle)
        {
            Title = varTitle;
        }

        public SideMenuGroup(string varTitle, Color clrIcon)
            : this(varTitle)
        {
            IconColor = clrIcon;
        }
    }

    /// <summary>
    /// Row data for the item template; the constructor finds the Demo item by TargetType.
    /// </summary>
    public class SideMenuItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
        public object[] Argument { get; set; }
        /// <summary>
        /// Bound to the icon color in the item template.
        /// </summary>
        public Color IconColor { get; set; } = ModGenPub.MeteorColor.GrayDark;
    }
}
