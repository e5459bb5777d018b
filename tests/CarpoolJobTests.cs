/*
 * Drives the running app through its side menu and checks what its pages show and the banners they
 * log, for saving a ride ask, working the match list and using the chat room. Each test takes a
 * new route number from a shared counter, so its asks and matches don't meet rows from other
 * tests. Opponents are new users created by calling the service directly. All control work goes
 * through MainLoop.InvokeAsync, and each step waits with UntilAsync and WaitIdleAsync before
 * controls are read. Banners are read from HostLog lines starting with "[banner]" that were
 * written after the action.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using PROJECT2010XF.Pages;
using UNDI509XF.Pages;
using Xamarin.Forms;
using Xunit;
using static Tests.AppSession;

namespace Tests
{
    // Jobs 2-4 (Enter Info, Match List, Chat Room) on the app the launcher started; the other side of a match is
    // another user posting to the service replacement.
    public class CarpoolJobTests : IAsyncLifetime
    {
        public Task InitializeAsync() => StartAsync();
        /// <summary>
        /// The page each test expects to start from, so the next test's first Open changes the
        /// selected menu item.
        /// </summary>
        public Task DisposeAsync() => Open<frmInfo>("Enter Info"); // back to the page the other tests start from

        /// <summary>
        /// Shared route counter; every test pre-increments it, so the first test uses 70001 as its
        /// route postcode and the next test uses 70002.
        /// </summary>
        static int intRoute = 70000;
        /// <summary>
        /// One fixed depart date, used by the app user's ask and by every opponent's ask, so the
        /// asks can match on date.
        /// </summary>
        static readonly DateTime dtDepart = new DateTime(2030, 6, 1);

        /// <summary>
        /// Wraps a void action as a function returning 0 so it can run through
        /// MainLoop.InvokeAsync. The returned task ends once the action has run on the loop.
        /// </summary>
        static Task Ui(Action ac) => MainLoop.InvokeAsync(() => { ac(); return 0; });

        static async Task<T> Open<T>(string varMenu) where T : Page
        {
            // Clearing SelectedItem before setting it means that picking the entry already
            // selected still counts as a change, so the page opens and loads again.
            await Ui(() => { var m = (FrmSideMenu)((MasterDetailPage)Application.Current.MainPage).Master; m.Menu.SelectedItem = null; m.Menu.SelectedItem = m.FntFindMenu(varMenu); });
            // Accepts any page of type T, once its first load is done.
            return await Shown<T>(p => true);
        }

        // The page on screen once its first load is back.
        static async Task<T> Shown<T>(Func<T, bool> fn) where T : Page
        {
            // UntilAsync returns once the lambda gives a non-null page. A page counts only when fn
            // holds and its CancelToken is no longer running. The cast through Page lets any T be
            // treated as a CustomizeXContentPage.
            var pg = await UntilAsync(() => Current<T>() is T p && fn(p) && !((CustomizeXContentPage)(Page)p).CancelToken.IsRunning ? p : null);
            // Lets work still queued by the load finish before the caller reads controls.
            await MainLoop.WaitIdleAsync();
            return pg;
        }

        /// <summary>
        /// Matches on BaseID among all the page's views. First throws when no view matches, so a
        /// wrong id fails the test at once.
        /// </summary>
        static T Find<T>(CustomizeXContentPage pg, string varID) where T : View =>
            pg.AllViews.OfType<T>().First(v => ((InterBaseControl)v).BaseID == varID);

        // Closes the banner shown, runs act on the loop and waits for the banner it brings.
        static async Task<string> Banner(Action act)
        {
            // Notes how long the log is, so only lines written after the action are searched.
            // Without this, an older banner with the same text would satisfy the wait.
            int n = HostLog.Lines.Length;
            // Closes the banner on screen and runs the action in one loop call, so the banner that
            // is awaited can only come from this action.
            await Ui(() => { Current<CustomizeXContentPage>().MessageControl.SubCloseMessage(); act(); });
            string l = await UntilAsync(() => HostLog.Lines.Skip(n).FirstOrDefault(x => x.StartsWith("[banner]")));
            await MainLoop.WaitIdleAsync();
            return l;
        }

        /// <summary>
        /// The cast to int works only when the value is boxed as an int, which the numeric box does
        /// when it has no decimal places.
        /// </summary>
        static Task<int> Num(CustomizeXContentPage pg, string varID) => MainLoop.InvokeAsync(() => (int)Find<CustomizeXNumericUpDown>(pg, varID).FillControlValue);

        /// <summary>
        /// Raises Clicked the way a tap would, without needing a renderer.
        /// </summary>
        static void Send(Button btn) => ((IButtonController)btn).SendClicked();

        // Fills Enter Info (opened from the menu, or pg) as a driver or passenger and saves it.
        static async Task<frmInfo> FntSaveInfo(bool blnDriver, int intSeats, int intFrom, frmInfo pg = null)
        {
            // A page passed in is already open and already holds its saved ask, so saving again
            // updates that ask.
            pg ??= await Open<frmInfo>("Enter Info");
            // All the fields are filled inside one loop call, and Save is pressed last, so the
            // save sends exactly the values typed here.
            Assert.StartsWith("[banner] Saved! | Info update", await Banner(() =>
            {
                // The role is chosen by a button and is shown by the page's single check box,
                // which Job2 checks after reloading.
                Send(Find<CustomizeXButton>(pg, blnDriver ? "btnDriver" : "btnGuest"));
                Find<CustomizeXNumericUpDown>(pg, "txtTotalGuest").Text = intSeats.ToString();
                Find<CustomizeXDateTimePicker>(pg, "dtDepartDate").dtpDate.Date = dtDepart;
                Find<CustomizeXComboBox>(pg, "intFromCountry").SelectedIndex = 0;
                Find<CustomizeXNumericUpDown>(pg, "txtFromPostCode").Text = intFrom.ToString();
                Find<CustomizeXNumericUpDown>(pg, "txtToPostCode").Text = "40000";
                Send(Find<CustomizeXButton>(pg, "btnSave"));
            }));
            return pg;
        }

        /// <summary>
        /// FntGeneralRetrieveData takes a collection for each argument, so every value is wrapped
        /// in a one-item collection.
        /// </summary>
        static ObservableCollection<T> OC<T>(T a) => new ObservableCollection<T> { a };

        // A call of another user to the service replacement, posting one row.
        static Task<ObservableCollection<JArray>> Ws(string cls, string fn, string user, JObject row, int status = 2, string table = "InsertUpdate") =>
            ModLibPublic.FntGeneralRetrieveData(null, new clsCustomizeCTS(), "", ModLibVariable.EnmRetrieveDataBehaviour.Online, OC<string>(null), OC(table),
                OC<string>(null), OC<string>(null), OC(fn), OC(cls), OC(user), OC("pw"), OC(status), OC<string>(null), OC(0), OC(0), null,
                OC(new InterListing[] { new Posted(table, row) }));

        // A new user whose ask fits the app user's one on route intFrom; returns the user.
        static async Task<string> FntOpponent(bool blnDriver, int intFrom)
        {
            // A new dashless GUID for each call, so every opponent is a different user with no
            // earlier asks or matches.
            string user = Guid.NewGuid().ToString("N");
            // The user must be registered before it can post an ask under its own id.
            await Ws("Undi509Class.clsUserUndi", "SubForRegisterSave", user, new JObject { ["charUserID"] = user, ["charPassword"] = "pw" }, table: "SearchProperty");
            // Posts the opponent's ask with the role given, one guest, the shared date and the
            // same from and to postcodes as the app user's ask, so the two asks fit each other.
            await Ws("UNDI509Class.clsAsk", "FntSave", user, new JObject
            {
                ["blnIsDriver"] = blnDriver, ["intTotalGuest"] = 1, ["dtDepartDate"] = dtDepart, ["intFromCountry"] = 1, ["intFromPostCode"] = intFrom, ["intToPostCode"] = 40000,
            });
            return user;
        }

        [Fact]
        public async Task Job2_EnterInfoSavesTheAskThenUpdatesItAndReloadsIt()
        {
            // A route no other test has used, so only this test's ask sits on it.
            int intFrom = ++intRoute;
            // The first save is as a driver with 3 seats, and it gives the ask a positive number.
            var pg = await FntSaveInfo(true, 3, intFrom);
            // Read after the first save, to compare with the values after the update.
            int intAskNo = await Num(pg, "txtAskNo"), intStamp = await Num(pg, "txtTimeStamp");
            Assert.True(intAskNo > 0);

            // Saves again on the same page as a guest from the next postcode. The ask number is
            // still on the page, so the save should update the ask.
            await FntSaveInfo(false, 0, intFrom + 1, pg);
            Assert.Equal(intAskNo, await Num(pg, "txtAskNo")); // updated, not saved anew
            // Each update moves the time stamp up by one, for example from 1 to 2.
            Assert.Equal(intStamp + 1, await Num(pg, "txtTimeStamp"));
            // A saved key above 16 bits is sent as an update too (the server finds no such info).
            Assert.Equal("[banner] Warning | Info not found.", await Banner(() =>
            {
                Find<CustomizeXNumericUpDown>(pg, "txtAskNo").Text = "40000";
                Send(Find<CustomizeXButton>(pg, "btnSave"));
            }));
            // Opening the page again reloads it from the service. The ask number is the saved one,
            // not the 40000 typed into the failed save.
            pg = await Open<frmInfo>("Enter Info");
            Assert.Equal(intAskNo, await Num(pg, "txtAskNo"));
            Assert.Equal(intFrom + 1, await Num(pg, "txtFromPostCode"));
            await Ui(() =>
            {
                // The guest role from the last save reads back as the only check box being off.
                Assert.False(pg.AllViews.OfType<CustomizeXCheckBox>().Single().IsToggled);
                // The date is read back as the same fixed depart date.
                Assert.Equal(dtDepart, Find<CustomizeXDateTimePicker>(pg, "dtDepartDate").DateTime);
            });
        }

        /// <summary>
        /// PublicRpt is read by reflection because the page's type is known here only as
        /// CustomizeXContentPage.
        /// </summary>
        static CustomizeXGridView Grid(Page pg) => (CustomizeXGridView)pg.GetType().GetProperty("PublicRpt").GetValue(pg);

        // The rows shown, as "status text" of each cell, once the grid holds intCount rows.
        static async Task<string[]> Rows(CustomizeXGridView grid, int intCount, string varField = "varStatusDesc")
        {
            // Waits until the grid's JSON source holds exactly intCount rows, so that a load of
            // the first page or the next page has finished.
            await UntilAsync(() => grid.ItemSourceJSon?.Count == intCount ? "" : null);
            await MainLoop.WaitIdleAsync();
            // The grid's first child is not a data row, so the rows start at child 1. Cell and Tap
            // use i + 1 for the same reason.
            return await MainLoop.InvokeAsync(() => grid.SortedChildren.Skip(1).Select(v => ((CustomizeXLabel)((CustomizeXPanel)grid.FntRetrieveCell(v).View).FntFindMeteorControl(varField)).Text).ToArray());
        }

        static T[] Cell<T>(CustomizeXGridView grid, int i) => ((CustomizeXPanel)grid.FntRetrieveCell(grid.SortedChildren[i + 1]).View).FntFindControl<T>().Cast<T>().ToArray();

        /// <summary>
        /// Tapping a row selects it, and the Accept, Reject and Chat buttons act on the selected
        /// row.
        /// </summary>
        static void Tap(CustomizeXGridView grid, int i) => ((TapGestureRecognizer)grid.SortedChildren[i + 1].GestureRecognizers[0]).SendTapped(grid.SortedChildren[i + 1]);

        /// <summary>
        /// Scrolling far past the end loads the next page of rows. This takes the grid from 20 to
        /// 21 rows.
        /// </summary>
        static void Scroll(CustomizeXGridView grid) => ((IScrollViewController)grid.MainLayout.Children[0]).SetScrolledPosition(0, 10000);

        // Types the search text and presses the search button of the match list.
        static void Search(CustomizeXContentPage pg, int intKey)
        {
            // The match list has exactly one text box and one button, so Single finds the search
            // pair.
            pg.AllViews.OfType<CustomizeXTextBox>().Single().Text = intKey.ToString();
            Send(pg.AllViews.OfType<CustomizeXButton>().Single());
        }

        // Answers the open confirm dialog.
        static void Answer(CustomizeXContentPage pg, string varButton) =>
            Send(pg.MainLayout.Children.OfType<CustomizeXDialogContainer>().Single().FntFindControl<CustomizeXButton>().Cast<CustomizeXButton>().Single(b => b.Text == varButton));

        [Fact]
        public async Task Job3_MatchListPagesSearchesFiltersAcceptsRejectsAndOpensTheChat()
        {
            int intFrom = ++intRoute;
            // A driver with 25 seats, which is more than the 21 passengers added next.
            await FntSaveInfo(true, 25, intFrom);
            // 21 matching passengers, one more than the 20 rows of the first page.
            for (int i = 0; i < 21; i++) await FntOpponent(false, intFrom);
            var pg = await Open<CustomizeXContentPage>("Match List");
            var grid = Grid(pg);
            // Only the first 20 rows are loaded, and every new match starts as Pending.
            Assert.All(await Rows(grid, 20), t => Assert.Equal("Status : Pending", t));
            await Ui(() => Scroll(grid));
            await Rows(grid, 21);

            // Searching by the route reloads from the start, which brings the grid back to one
            // page of 20 rows.
            await Ui(() => Search(pg, intFrom));
            await Rows(grid, 20);
            // With no row selected, Accept, Reject and Chat warn and the app goes on.
            var exLast = MainLoop.LastError;
            // MenuButton holds Accept, Reject and Chat in that order, and each is pressed here
            // while no row is selected.
            foreach (var btn in grid.MenuButton) await Ui(() => Send(btn));
            await MainLoop.WaitIdleAsync();
            // The same LastError object means nothing new was thrown unhandled on the loop.
            Assert.Same(exLast, MainLoop.LastError);
            Assert.StartsWith("[banner] Warning - btnMoreInfo_Clicked", HostLog.Lines.Last());

            // Accept: No leaves the match as it is, Yes agrees to it and the list reloads.
            await Ui(() => { Tap(grid, 0); Send(grid.MenuButton[0]); Answer(pg, "No"); });
            Assert.Equal("Status : Pending", (await Rows(grid, 20))[0]);
            Assert.StartsWith("[banner] You Agree | You agree", await Banner(() => { Send(grid.MenuButton[0]); Answer(pg, "Yes"); }));
            Assert.Equal("Status : Wait For Accept", (await Rows(grid, 20))[0]);

            // Rejects row 1 and confirms with Yes.
            Assert.StartsWith("[banner] You Agree | You reject", await Banner(() => { Tap(grid, 1); Send(grid.MenuButton[1]); Answer(pg, "Yes"); }));
            Assert.Equal("Status : Reject", (await Rows(grid, 20))[1]);
            // Accept is turned off once a rejected row is selected.
            await Ui(() => { Tap(grid, 1); Assert.False(grid.MenuButton[0].IsEnabled); });

            await Ui(() =>
            {
                // The filter check boxes are keyed by their database field names, so two filters
                // can be switched on before searching.
                var chk = pg.AllViews.OfType<CustomizeXCheckBox>().ToDictionary(c => c.DatabaseFieldName);
                chk["blnWaitForAccept"].IsToggled = chk["blnReject"].IsToggled = true;
                Search(pg, intFrom);
            });
            // With both filters on, only the accepted row and the rejected row come back, in that
            // order.
            Assert.Equal(new[] { "Status : Wait For Accept", "Status : Reject" }, await Rows(grid, 2));

            // The third menu button opens the chat for the selected row.
            await Ui(() => { Tap(grid, 0); Send(grid.MenuButton[2]); });
            var chat = await Shown<CustomizeXContentPage>(p => p.GetType().Name == "frmChatRoom");
            await Ui(() => chat.SendBackButtonPressed());
            // Back leads to the same match list page object.
            await UntilAsync(() => Current<Page>() == pg ? "" : null);
        }

        [Fact]
        public async Task Job4_ChatRoomPagesMessagesSendsOneAndAgreesToTheMatch()
        {
            int intFrom = ++intRoute;
            // The app user is a passenger this time, and the opponent is a driver.
            await FntSaveInfo(false, 0, intFrom);
            string drv = await FntOpponent(true, intFrom);
            // The driver's match search returns its only match first, and the match number is
            // taken from that row.
            var intMatchNo = (await Ws("UNDI509Class.clsMatch", "SubSearchByUserIDSelect", drv, new JObject(), 0, "SearchProperty"))[0][0]["intMatchNo"];
            // 11 messages, one more than the 10 that the chat shows on its first page.
            for (int i = 1; i <= 11; i++)
                await Ws("UNDI509Class.clsMessage", "FntSave", drv, new JObject { ["intMatchNo"] = intMatchNo, ["varMessage"] = "m" + i });

            var pg = await Open<CustomizeXContentPage>("Match List");
            var grid = Grid(pg);
            await Ui(() => Search(pg, intFrom));
            await Rows(grid, 1);
            var btnChat = Cell<CustomizeXButton>(grid, 0).Single();
            // Green here, while the driver's messages are unread. The end of the test checks blue
            // after they have been read.
            Assert.Equal(Color.Green, btnChat.TextColor);
            await Ui(() => Send(btnChat));
            var chat = await Shown<CustomizeXContentPage>(p => p.GetType().Name == "frmChatRoom");
            // The message grid is reached by its place in the chat page's layout: the first child
            // of the third panel holds a scroll view around the grid.
            var news = (CustomizeXGridView)((ScrollView)((CustomizeXPanel)((CustomizeXPanel)chat.Content).Children[2]).Children[0]).Content;
            // Messages come newest first, so m11 heads the first page of 10.
            Assert.Equal("m11", (await Rows(news, 10, "varMessage"))[0]);
            await Ui(() => Scroll(news));
            // After scrolling, the 11th row is the oldest message, m1.
            Assert.Equal("m1", (await Rows(news, 11, "varMessage"))[10]);

            Assert.StartsWith("[banner] Saved! | Message Sent", await Banner(() =>
            {
                chat.AllViews.OfType<CustomizeXTextBox>().First().Text = "see you";
                Send(chat.AllViews.OfType<CustomizeXButton>().First());
            }));
            // Sending reloads the first page, with the new message at the top.
            Assert.Equal("see you", (await Rows(news, 10, "varMessage"))[0]);
            await Ui(() =>
            {
                // The text box is empty after the message is sent.
                Assert.Equal("", chat.AllViews.OfType<CustomizeXTextBox>().First().Text);
                Assert.Equal("You", Cell<CustomizeXLabel>(news, 0)[2].Text); // message, time, who
                Assert.Equal("Opponent", Cell<CustomizeXLabel>(news, 1)[1].Text); // the other side's: who and time swapped
            });

            Assert.StartsWith("[banner] You Agree | You agree", await Banner(() =>
            {
                Send(Find<CustomizeXButton>(chat, "btnAgree"));
                Answer(chat, "Yes");
            }));
            // Agreeing from the chat returns to the match list.
            await UntilAsync(() => Current<Page>() == pg ? "" : null);
            Assert.Equal("Status : Wait For Accept", (await Rows(grid, 1))[0]);
            await Ui(() => Assert.Equal(Color.Blue, Cell<CustomizeXButton>(grid, 0).Single().TextColor)); // read now
        }
    }
}
