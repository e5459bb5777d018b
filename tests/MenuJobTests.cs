/*
 * Drives the running app through its side menu, login and profile pages as a user would, mostly
 * from the main loop. It then checks the local SQLite rows, session values and server rows those
 * actions leave. Each test starts through AppSession.StartAsync and opens Enter Info afterwards.
 * The helpers select menu items, press buttons, answer dialogs, log out and in, and change the
 * password, each waiting with UntilAsync until the page it expects has loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.CustomControl;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Pages;
using PROJECT2010XF.Pages.Setting;
using UNDI509XF.Pages;
using Xamarin.Forms;
using Xunit;
using static MeteorLibraryPL.Public.ModLibVariable;
using static Tests.AppSession;

namespace Tests
{
    // Jobs 1, 5 and 6 (start, side menu, push) on the app the launcher started; each test ends logged in as the device.
    public class MenuJobTests : IAsyncLifetime
    {
        public Task InitializeAsync() => StartAsync();
        public Task DisposeAsync() => Open<frmInfo>("Enter Info");

        const string Admin = "admin@undi509.example";
        /// <summary>
        /// Wraps an action as a main loop call; the returned 0 is discarded.
        /// </summary>
        static Task Ui(Action ac) => MainLoop.InvokeAsync(() => { ac(); return 0; });
        static void Send(Button btn) => ((IButtonController)btn).SendClicked();
        static FrmSideMenu Menu() => (FrmSideMenu)((MasterDetailPage)Application.Current.MainPage).Master;
        /// <summary>
        /// Clearing SelectedItem first makes choosing the item already selected a change again, so
        /// the menu reacts to it.
        /// </summary>
        static void Select(string varMenu) { var m = Menu(); m.Menu.SelectedItem = null; m.Menu.SelectedItem = m.FntFindMenu(varMenu); }
        /// <summary>
        /// The saved local rows of one type, each as its JSON text.
        /// </summary>
        static string[] Rows(string varType) => SQLiteDatabase.SubProcessData(EnmQueryType.SELECT, varType).Select(r => r.varJsonData).ToArray();

        /// <summary>
        /// Matches a view by its BaseID or, for fillable controls, by its bound field name; the
        /// first match wins and none gives null.
        /// </summary>
        static T Ctl<T>(CustomizeXContentPage pg, string varID) where T : View =>
            pg.AllViews.OfType<T>().FirstOrDefault(v => ((InterBaseControl)v).BaseID == varID || (v as InterFillControl)?.DatabaseFieldName == varID);
        static string Label(CustomizeXContentPage pg, string varField) => Ctl<CustomizeXLabel>(pg, varField).Text;
        static CustomizeXButton Btn(CustomizeXPanel pnl, string varText) => pnl.FntFindControl<CustomizeXButton>().Cast<CustomizeXButton>().Single(b => b.Text == varText);
        /// <summary>
        /// Finds the one dialog open on the current page and presses its button with the given
        /// text.
        /// </summary>
        static void Answer(string varButton) => Send(Current<CustomizeXContentPage>().MainLayout.Children.OfType<CustomizeXDialogContainer>().Single()
            .FntFindControl<CustomizeXButton>().Cast<CustomizeXButton>().Single(b => b.Text == varButton));

        // Selects a menu item and waits for its new page with its first load back.
        static async Task<T> Open<T>(string varMenu) where T : CustomizeXContentPage
        {
            var pgOld = await MainLoop.InvokeAsync(() => Current<Page>());
            await Ui(() => Select(varMenu));
            // Waits for a new instance of T, not the page shown before, whose first load has
            // finished, so reopening the same menu item still yields a fresh page.
            var pg = await UntilAsync(() => Current<T>() is T p && p != pgOld && !p.CancelToken.IsRunning ? p : null);
            await MainLoop.WaitIdleAsync();
            return pg;
        }

        static async Task<string> Banner(Action act)
        {
            int n = HostLog.Lines.Length;
            // The current message is closed before the action so the banner found is the one the
            // action raises; only log lines after n are searched.
            await Ui(() => { Current<CustomizeXContentPage>().MessageControl.SubCloseMessage(); act(); });
            return await UntilAsync(() => HostLog.Lines.Skip(n).FirstOrDefault(x => x.StartsWith("[banner]")));
        }

        static async Task LogOut()
        {
            // Logout shows a confirmation dialog, answered Yes in the same call.
            await Ui(() => { Select("Logout"); Answer("Yes"); });
            await UntilAsync(() => Current<FrmLogin>());
        }

        // Types the login on the login page and waits for the root page's default page to load.
        static async Task LogIn(string varUser = null, string varPassword = "UNDI509")
        {
            var pg = await UntilAsync(() => Current<FrmLogin>());
            await Ui(() =>
            {
                // Without a user, the device ID is the login name, the account the tests start and
                // end on.
                Ctl<CustomizeXTextBox>(pg, "charUserID").Text = varUser ?? ModLibPublic.FntRetrieveDeviceID();
                Ctl<CustomizeXTextBox>(pg, "charPassword").Text = varPassword;
                Send(pg.AllViews.OfType<CustomizeXButton>().First(b => b.Text == FontAwesome.FASignIn + " Login"));
            });
            // Login is done when the root page is shown and its current content page has finished
            // loading.
            await UntilAsync(() => Application.Current.MainPage is FrmRoot && Current<CustomizeXContentPage>() is { CancelToken.IsRunning: false } p ? p : null);
            await MainLoop.WaitIdleAsync();
        }

        static void TapHeader()
        {
            // The first label of the menu header opens the profile when tapped.
            var lbl = ((Grid)Menu().Menu.Header).Children.OfType<CustomizeXLabel>().First();
            ((TapGestureRecognizer)lbl.GestureRecognizers[0]).SendTapped(lbl);
        }

        // Email & Password tab of the profile: the current password is typed (not prefilled); a new one sends the app back to the login page.
        static async Task ChangePassword(string varCurrent, string varNew)
        {
            await Ui(TapHeader);
            var pg = await UntilAsync(() => Current<FrmUserProfile>());
            await Ui(() => Send(pg.AllViews.OfType<CustomizeXButton>().First(b => b.Text == "Email & Password")));
            var pnl = await UntilAsync(() => Ctl<CustomizeXPanel>(pg, "pnlfrmEmailPassword"));
            await Ui(() =>
            {
                Send(Btn((CustomizeXPanel)pnl.FntFindControlByID("pnlCurrEmail"), "Edit"));
                Assert.Equal("", ((CustomizeXTextBox)pnl.FntFindControlByID("txtCurrPassword")).Text);
                ((CustomizeXTextBox)pnl.FntFindControlByID("txtCurrPassword")).Text = varCurrent;
                ((CustomizeXTextBox)pnl.FntFindControlByID("txtNewPassword")).Text = varNew;
                ((CustomizeXTextBox)pnl.FntFindControlByID("txtRepeatPassword")).Text = varNew;
                Send(Btn((CustomizeXPanel)pnl.FntFindControlByID("pnlNewEmail"), "Save"));
            });
            await UntilAsync(() => Current<FrmLogin>());
        }

        static ObservableCollection<T> OC<T>(T a) => new ObservableCollection<T> { a };

        [Fact]
        public async Task Job1_StartBuildsTheMenuSavesTheLoginAndOpensMatchListOnceTheUserHasAnAsk()
        {
            // Each menu group becomes "Title: item, item" for comparison.
            var lstMenu = await MainLoop.InvokeAsync(() => ((List<SideMenuGroup>)Menu().Menu.ItemsSource).Select(g => g.Title + ": " + string.Join(", ", g.Select(i => i.Title))).ToArray());
            Assert.Equal(new[] { "General: Enter Info, Match List", "Miscellaneous: About, Company Profile, Settings, Logout, Exit" }, lstMenu);
            // Start has logged in as the device and saved that login locally, along with one row
            // each of the server, general info and country data.
            Assert.Equal(ModLibPublic.FntRetrieveDeviceID(), (string)JObject.Parse(Rows("Login").Single())["charUserID"]);
            Assert.All(new[] { "LoginServer", "GeneralInfo", "CountryList" }, t => Assert.Single(Rows(t)));

            // The user's own ask, saved from elsewhere: the next login opens the match list.
            await ModLibPublic.FntGeneralRetrieveData(null, new clsCustomizeCTS(), "", EnmRetrieveDataBehaviour.Online, OC<string>(null), OC("InsertUpdate"),
                OC<string>(null), OC<string>(null), OC("FntSave"), OC("UNDI509Class.clsAsk"), OC(charUserID), OC(charPassword), OC(2), OC<string>(null), OC(0), OC(0), null,
                OC(new InterListing[] { new Posted("InsertUpdate", new JObject { ["blnIsDriver"] = true, ["intTotalGuest"] = 1, ["dtDepartDate"] = new DateTime(2031, 1, 1), ["intFromCountry"] = 1, ["intFromPostCode"] = 99001, ["intToPostCode"] = 99002 }) }));
            await LogOut();
            await LogIn();
            Assert.Equal("frmMatchList", Current<Page>().GetType().Name);
            // Logging in again replaces the saved login rather than adding a second row.
            Assert.Single(Rows("Login"));
        }

        [Fact]
        public async Task Job5_MenuPagesShowTheirContentSettingsAndProfileAreSavedExitAsks()
        {
            var pgAbout = await Open<frmAboutUs>("About");
            // The About page shows this device's ID.
            Assert.Equal(ModLibPublic.FntRetrieveDeviceID(), await MainLoop.InvokeAsync(() => Label(pgAbout, "varDeviceID")));
            var pgCom = await Open<CustomizeXContentPage>("Company Profile");
            await UntilAsync(() => pgCom.Title == "UNDI509 Carpool" ? "" : null); // the company's name, once its record is in
            Assert.Equal("509-0001", await MainLoop.InvokeAsync(() => Label(pgCom, "charRegistrationNo")));

            // Language and theme go to the Setting row, the theme is applied, and the page shows them again.
            foreach (var (intIndex, varColour) in new[] { (1, "#3F51B5"), (0, "#00BCD4") })
            {
                var pg = await Open<FrmSetting>("Settings");
                Assert.StartsWith("[banner] Saved! | Settings saved.", await Banner(() =>
                {
                    // Both combo boxes get the same index, so index 1 picks the second language
                    // and theme and saves ids 2 and 2.
                    Ctl<CustomizeXComboBox>(pg, "intLanguageID").SelectedIndex = Ctl<CustomizeXComboBox>(pg, "intThemeID").SelectedIndex = intIndex;
                    Send(Ctl<CustomizeXButton>(pg, "btnSave"));
                }));
                // The Setting row stores ids one above the combo index, and the same values reach
                // DefaultLanguage and the applied primary colour.
                Assert.Equal(new JObject { ["intLanguageID"] = intIndex + 1, ["intThemeID"] = intIndex + 1 }.ToString(), Rows("Setting").Single());
                Assert.Equal((intIndex + 1L, Color.FromHex(varColour)), (DefaultLanguage, ModGenVariable.MeteorColor.Primary));
                // After the first pass the page is reopened to show the saved theme; the second
                // pass puts index 0 back.
                if (intIndex == 1)
                {
                    pg = await Open<FrmSetting>("Settings");
                    Assert.Equal(1, await MainLoop.InvokeAsync(() => Ctl<CustomizeXComboBox>(pg, "intThemeID").SelectedIndex));
                }
            }

            // The menu header opens the profile; Save updates the personal info and shows it.
            await Ui(TapHeader);
            var pgProfile = await UntilAsync(() => Current<FrmUserProfile>());
            // The profile is waited on until its Edit button exists and the loop is idle, before
            // Edit is pressed.
            await UntilAsync(() => Ctl<CustomizeXButton>(pgProfile, "btnEdit"));
            await MainLoop.WaitIdleAsync();
            await Ui(() =>
            {
                Send(Ctl<CustomizeXButton>(pgProfile, "btnEdit"));
                Ctl<CustomizeXTextBox>(pgProfile, "txtBillingUserNm").Text = "Menu Tester";
                Send(Ctl<CustomizeXButton>(pgProfile, "btnSave"));
            });
            await UntilAsync(() => Label(pgProfile, "varUserNm") == "Menu Tester" ? "" : null);
            // Saving also updates the session's UserInfo, not only the label.
            Assert.Equal("Menu Tester", (string)UserInfo[0]["varUserNm"]);

            // Answering No leaves the app running; only Yes sets Launcher.Exited.
            await Ui(() => { Select("Exit"); Answer("No"); });
            Assert.False(Launcher.Exited);
            await Ui(() => { Select("Exit"); Answer("Yes"); });
            Assert.True(Launcher.Exited);
        }

        [Fact]
        public async Task Job5_LogoutRemovesTheSavedLoginAdminSeesDemoAndANewPasswordLogsIn()
        {
            await LogOut();
            // Logging out deletes the saved login row.
            Assert.Empty(Rows("Login"));
            await LogIn(Admin, "admin509");
            // The admin's saved login row does not hold the password text.
            Assert.DoesNotContain("admin509", Rows("Login").Single());
            // The Demo menu item is present for this admin login.
            var pgDemo = await Open<frmDemo>("Demo");
            Assert.Equal("Jane Doe", await MainLoop.InvokeAsync(() => Label(pgDemo, "varFullNm")));

            // A password change removes the saved login and the new password is used to log in; it
            // is then changed back so the account stays as found.
            await ChangePassword("admin509", "admin509new");
            Assert.Empty(Rows("Login"));
            await LogIn(Admin, "admin509new");
            await ChangePassword("admin509new", "admin509");
            await LogIn();
            // Back on the device's login, the Demo item is gone from the menu.
            Assert.Null(await MainLoop.InvokeAsync(() => Menu().FntFindMenu("Demo")));
        }

        [Fact]
        public async Task Job5_PickingTheOpenMenuItemAgainOpensItAfreshAndClosesTheMenu()
        {
            var pgAbout = await Open<frmAboutUs>("About");
            var pgRoot = (MasterDetailPage)Application.Current.MainPage;
            // About is still the selected item from Open, and it is set again without clearing
            // while the menu is shown.
            await Ui(() => { pgRoot.IsPresented = true; Menu().Menu.SelectedItem = Menu().FntFindMenu("About"); });
            await UntilAsync(() => Current<frmAboutUs>() is frmAboutUs p && p != pgAbout ? p : null);
            Assert.False(await MainLoop.InvokeAsync(() => pgRoot.IsPresented));
        }

        [Fact]
        public async Task Job5_ProfileBuiltWhileTheServerIsUnreachableWarnsAndDoesNotCrash()
        {
            var errOld = MainLoop.LastError;
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort(), true);
            try
            {
                var pg = await MainLoop.InvokeAsync(() => new FrmUserProfile());
                // Waits for either an error on the loop or a visible message, then asserts no
                // error arrived, so the warning is shown instead of an exception.
                await UntilAsync(() => MainLoop.LastError != errOld || ((VisualElement)pg.MessageControl).IsVisible ? "" : null);
                Assert.Same(errOld, MainLoop.LastError);
            }
            finally { UseService(); }
        }

        [Fact]
        public async Task Job6_PushTokenReachesTheSubscriptionSavedByTheMenuAndByLogout()
        {
            string varToken = ModGenVariable.CurrentGCMDeviceToken;
            // The push token is 64 lowercase hex characters.
            Assert.Matches("^[0-9a-f]{64}$", varToken);
            long intUserID = await MainLoop.InvokeAsync(() => (long)UserInfo[0]["intUserID"]);
            // Given the logout flag, builds a finder for the server's Notifications row with this
            // token, this user and that flag.
            Func<bool, Func<JObject>> fnSaved = blnLogout => () => WebService.Program.Current.FntRows("Notifications")
                .FirstOrDefault(r => (string)r["varRegIDS"] == varToken && (long)r["intUserID"] == intUserID && (bool)r["blnIsLogout"] == blnLogout);
            var jSub = await UntilAsync(fnSaved(false));
            // The subscription carries the device ID and type 2.
            Assert.Equal((ModLibPublic.FntRetrieveDeviceID(), 2L), ((string)jSub["varDeviceID"], (long)jSub["intTypeID"]));
            await Task.Delay(3500); // the menu's saves of earlier logins are done
            await LogOut();
            // Logging out saves the subscription again, now with blnIsLogout true.
            await UntilAsync(fnSaved(true));
            await LogIn();
        }
    }
}
