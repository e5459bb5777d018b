using System;
using System.Linq;
using Xamarin.Forms;

using MeteorLibraryPL.Class;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Public;
using PROJECT2010XF.Public;

namespace PROJECT2010XF.Pages
{
    /// <summary>
    /// Root page: side menu in Master, current page wrapped in a NavigationPage in Detail. Derived
    /// classes can swap the default page, the menu and the navigation logic.
    /// </summary>
    public class FrmRoot : CustomizeXMasterDetailPage
    {
        //----------------------------------------------------------------------------------------------

        // Initial Class
        FrmSideMenu frmMenu;
        /// <summary>
        /// Kept as one instance so going to the profile reuses the same page and its navigation
        /// stack.
        /// </summary>
        public NavigationPage frmUserProfile;

        //-------------------------------------------------------------------------------

        public FrmRoot()
        {
            // Every Detail NavigationPage gets the same bar colours so switching pages keeps a
            // consistent look.
            frmUserProfile = new NavigationPage(new FrmUserProfile())
            {
                BarBackgroundColor = ModGenVariable.MeteorColor.Primary,
                BarTextColor = ModGenVariable.MeteorColor.PrimaryText,
            };

            // The root page's own bar is hidden; each Detail page has its own NavigationPage bar.
            NavigationPage.SetHasNavigationBar(this, false);
            Title = "Root Page";
            IsGestureEnabled = true; //only available for android/iOS.
            MasterBehavior = MasterBehavior.SplitOnLandscape;

            // The menu is built through the virtual factory, so overrides run during this base
            // constructor, before the derived constructor body.
            frmMenu = FntCreateMenuPage();
            // Selection drives navigation, so every handled path clears SelectedItem; re-selecting
            // the same item would otherwise raise no event.
            frmMenu.Menu.ItemSelected += (sender, e) => SubNavigateTo(e.SelectedItem as SideMenuItem);
            frmMenu.NavigateToUserProfile += FrmMenu_NavigateToUserProfile;
            Master = frmMenu;

            // dynamic lets an override return any page type without changing the signature; it
            // must still be a Page for NavigationPage to accept it.
            dynamic myObject = FntCreateDefaultPage();

            NavigationPage nav = new NavigationPage(myObject)
            {
                BarBackgroundColor = ModGenVariable.MeteorColor.Primary,
                BarTextColor = ModGenVariable.MeteorColor.PrimaryText,
            };

            // Adding the default page to the Detail Panel of the MasterDetailPage
            Detail = nav;
        }

        //------------------------------------------------------------------------------------
        // This function is for to let derive class to change to its own default page

        public virtual dynamic FntCreateDefaultPage()
        {
            // Default Dashboard page
            return new FrmDashboard();
        }

        /// <summary>
        /// Overrides must return a FrmSideMenu or a subtype, since the result is assigned to
        /// frmMenu.
        /// </summary>
        public virtual dynamic FntCreateMenuPage()
        {
            // Default Side menu page
            return new FrmSideMenu();
        }

        /// <summary>
        /// Clears the menu selection whenever the root shows again, so the previously selected item
        /// can be chosen again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            frmMenu.Menu.SelectedItem = null;
        }
        
        //-------------------------------------------------------------------------------

        // Only can be use for shown different page only
        // Do not use with login because will still return to login when select other option from side menu
        public void SubSetDynamicDetailPage(String varClassName)
        {
            (Master as FrmSideMenu).Menu.SelectedItem = null;

            // The type is resolved by name at run time; an unknown name fails inside
            // FntCreateDynamicInstance.
            dynamic myObject = ModLibPublic.FntCreateDynamicInstance(varClassName);

            NavigationPage nav = new NavigationPage(myObject)
            {
                BarBackgroundColor = ModGenVariable.MeteorColor.Primary,
                BarTextColor = ModGenVariable.MeteorColor.PrimaryText,
            };

            // Adding the page to the Detail Panel of the MasterDetailPage
            Detail = nav;
        }

        //----------------------------------------------------------------------------------------------
        // Function that allow other class to inherit and override

        protected virtual void SubNavigateTo(SideMenuItem menu)
        {

            // A null item comes from clearing SelectedItem; it navigates nowhere but still closes
            // the menu.
            if (menu != null)
            {
                // To Logout the system
                if (menu.Title == "Logout")
                {
                    // Logout is delegated to the current page only when it is a
                    // CustomizeXContentPage; other pages are left as they are.
                    if ((((NavigationPage)Detail).CurrentPage as CustomizeXContentPage) != null)
                    {
                        (((NavigationPage)Detail).CurrentPage as CustomizeXContentPage).SubLogout(ModProjectVariable.frmLoginLoad);
                    }

                    // Cleared so a later tap on the same item raises ItemSelected again.
                    frmMenu.Menu.SelectedItem = null;
                }
                else if (menu.Title == "Exit")
                {
                    // Exit goes through the current page, so nothing happens when Detail shows a
                    // page of another type.
                    if (((NavigationPage)Detail).CurrentPage as CustomizeXContentPage != null)
                    {
                        (((NavigationPage)Detail).CurrentPage as CustomizeXContentPage).SubExitApp();
                    }

                    // Cleared so Exit can be chosen again if the current page does not close the
                    // app.
                    frmMenu.Menu.SelectedItem = null;
                }
                else if (menu.TargetType != null)
                {
                    // TargetType needs a public constructor taking menu.Argument; otherwise
                    // Activator throws here.
                    Page page = (Page)Activator.CreateInstance(menu.TargetType, menu.Argument);

                    // A fresh NavigationPage replaces Detail, dropping the previous page's
                    // navigation stack.
                    Detail = new NavigationPage(page)
                    {
                        BarBackgroundColor = ModGenVariable.MeteorColor.Primary,
                        BarTextColor = ModGenVariable.MeteorColor.PrimaryText,
                    };

                    // Cleared so picking the same item again opens it afresh.
                    frmMenu.Menu.SelectedItem = null;
                }
            }

            // Closes the drawer after any selection, including the null one raised when the
            // selection is cleared.
            IsPresented = false;
        }

        // This is to handle the event of user profile navigation

        protected virtual void FrmMenu_NavigateToUserProfile(object sender, EventArgs e)
        {
            // Detail is set to the shared profile page without recreating it, so its earlier state
            // and stack are kept.
            Detail = frmUserProfile;
            frmMenu.Menu.SelectedItem = null;
            IsPresented = false;
        }

        //-------------------------------------------------------------------
    }
}
