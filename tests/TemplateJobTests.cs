/*
 * Drives the running app on its main loop through the template's login flows and pages. Each test
 * first records how many host log lines exist, so later log searches see only its own output. It
 * then installs TemplateLogin as the app's login page, fills fields and clicks buttons by their
 * text. Results are checked through log lines, the current page or charUserID. In finally,
 * SubRestoreAsync logs the device back in if needed and puts the recorded root page back, so the
 * next test starts from the same state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Interface;
using MeteorLibraryPL.Public;
using PROJECT2010XF;
using PROJECT2010XF.Pages;
using PROJECT2010XF.Public;
using PROJECT2010XF.ReportBase;
using Xamarin.Forms;
using Xunit;
using static MeteorLibraryPL.Public.ModLibVariable;
using static Tests.AppSession;

namespace Tests
{
    // FrmLogin's own paths (licence check, register, forgot password, demo login) with the template's login page as
    // the app's, and the template pages callers open; each test leaves the app logged in on its root page.
    public class TemplateJobTests
    {
        // An app's login page on the template: email login, register and guest login on, its own demo account.
        class TemplateLogin : FrmLogin
        {
            /// <summary>
            /// The base is built for email login. SkipLicense decides whether showing the page
            /// first runs the licence check, which leads to device registration.
            /// </summary>
            public TemplateLogin(bool blnSkipLicense) : base(EnmLoginMethod.Email)
            {
                SkipLicense = blnSkipLicense;
                AllowToRegister = true;
                AllowDemoLogin = true;
            }
            /// <summary>
            /// The supplied credentials are ignored; a guest login always signs in with this fixed
            /// demo account.
            /// </summary>
            public override void SubDemoLogin(string varUserIDMail, string varPassword) => base.SubDemoLogin("demo@demo.com", "123456789");
        }

        // A caller's report: the country table, one label per row.
        class CountryReport : frmReportBase
        {
            /// <summary>
            /// The caller's arguments are ignored in favour of the country select procedure and
            /// table.
            /// </summary>
            protected override void SubGenerateGridViewData(string varSPNm, string varDTNm, string varColumns) => base.SubGenerateGridViewData("SubCountrySelect", "Adm_CountryTbl");
            /// <summary>
            /// Each row becomes a panel holding one label bound to strDisplayMember; the report
            /// test looks for a row by that label's text.
            /// </summary>
            protected override CustomizeXPanel FntGenerateViewCell() => new CustomizeXPanel { Children = { new CustomizeXLabel { DatabaseFieldName = "strDisplayMember" } } };
        }

        // Keeps what the in-process service prints (its console stands in for email).
        class Tee : StringWriter
        {
            /// <summary>
            /// Holds the console writer that was current at construction, so the test can put it
            /// back after redirecting the console.
            /// </summary>
            public TextWriter Out = Console.Out;
            /// <summary>
            /// The service may print from another thread while Text is being read, so buffering and
            /// reading share a lock. Each line is also forwarded to the original console.
            /// </summary>
            public override void WriteLine(string v) { lock (this) base.WriteLine(v); Out.WriteLine(v); }
            public string Text { get { lock (this) return ToString(); } }
        }

        /// <summary>
        /// The root page and the app's own login page, recorded by FntStartAsync and put back by
        /// SubRestoreAsync.
        /// </summary>
        static Page pgRoot;
        static FrmLogin frmAppLogin;

        static Task<T> On<T>(Func<T> fn) => MainLoop.InvokeAsync(fn);
        /// <summary>
        /// InvokeAsync takes a function, so the action is wrapped to return a dummy true.
        /// </summary>
        static Task Do(Action ac) => MainLoop.InvokeAsync(() => { ac(); return true; });
        static async Task<int> FntStartAsync()
        {
            await StartAsync();
            pgRoot = await On(() => Application.Current.MainPage);
            frmAppLogin = ModProjectVariable.frmLoginLoad;
            // The current log length becomes the starting offset for FntLineAsync, so lines from
            // earlier tests are skipped.
            return HostLog.Lines.Length;
        }

        static Task<string> FntLineAsync(int intFrom, string varText) => UntilAsync(() => HostLog.Lines.Skip(intFrom).FirstOrDefault(l => l.Contains(varText)));
        /// <summary>
        /// Only a visible, enabled button is clicked, which also makes the test wait for any
        /// earlier action that disabled it to finish.
        /// </summary>
        static async Task SubClickAsync(Page pg, string varText) => await Click(await UntilAsync(() => Find<CustomizeXButton>(pg, b => b.Text == varText && b.IsVisible && b.IsEnabled)));
        static async Task SubSetAsync(Page pg, string varField, object objValue)
        {
            // Finds the first view that is a fill control bound to the given database field; the
            // value is then set on the main loop.
            var ctl = await UntilAsync(() => Find<View>(pg, v => (v as InterFillControl)?.DatabaseFieldName == varField) as InterFillControl);
            await Do(() => ctl.FillControlValue = objValue);
        }

        // The template's login page as the app's, shown as the app shows it, until it has settled.
        static async Task<TemplateLogin> FntShowLoginAsync(bool blnSkipLicense)
        {
            var frm = await On(() => new TemplateLogin(blnSkipLicense));
            // Flows that open the app's login page now open this one; SubRestoreAsync puts the
            // app's own page back.
            ModProjectVariable.frmLoginLoad = frm;
            await Do(() => Application.Current.MainPage = new NavigationPage(frm));
            // With the licence check skipped, the page is settled only once Register is enabled.
            // Otherwise the app moves on to device registration.
            if (blnSkipLicense) await UntilAsync(() => Find<CustomizeXButton>(frm, b => b.Text == "Register" && b.IsEnabled));
            await MainLoop.WaitIdleAsync();
            return frm;
        }

        // Back to the app's own login page and its root page as it was; the device logs in again if another user did.
        static async Task SubRestoreAsync()
        {
            ModProjectVariable.frmLoginLoad = frmAppLogin;
            string varDeviceID = ModLibPublic.FntRetrieveDeviceID();
            // Register and guest login leave another user signed in, so the device account logs in
            // again before the root page is restored.
            if (charUserID != varDeviceID)
            {
                await Do(() => frmAppLogin.SubAutoLogin(varDeviceID, "UNDI509"));
                // Waits up to 30000 for a new root page of the original type, not the recorded
                // instance, as the sign of a finished login.
                await UntilAsync(() => Application.Current.MainPage is FrmRoot pg && pg != pgRoot && pg.GetType() == pgRoot.GetType() ? pg : null, 30000);
                await MainLoop.WaitIdleAsync();
            }
            // The recorded root page is reinstated rather than the fresh one, so tests holding
            // pgRoot still see the page in use.
            await Do(() => { Application.Current.MainPage = ModProjectVariable.frmRootLoad = (FrmRoot)pgRoot; App.IsUserLoggedIn = true; });
            await MainLoop.WaitIdleAsync();
        }

        [Fact]
        public async Task LicenceCheckIsRefusedAndDeviceRegistrationShowsTheServersRefusal()
        {
            int intFrom = await FntStartAsync();
            try
            {
                // With the licence check on, the app moves to device registration instead of the
                // login form.
                await FntShowLoginAsync(false);
                var frm = await UntilAsync(() => Application.Current.MainPage as frmRegisterDevice);
                await SubSetAsync(frm, "varContactNo", "60123456789");
                await SubClickAsync(frm, "Register Now");
                Assert.StartsWith("[banner] Warning | Device registration refused", await FntLineAsync(intFrom, "registration refused"));
            }
            finally { await SubRestoreAsync(); }
        }

        [Fact]
        public async Task RegisterWithTermsThenLoginNowLogsTheNewUserIn()
        {
            int intFrom = await FntStartAsync();
            // A tick-based address makes each run's email new, so the server does not refuse it as
            // already registered.
            string varEmail = "tmpl" + Environment.TickCount64 + "@example.com";
            try
            {
                await SubClickAsync(await FntShowLoginAsync(true), "Register");
                var frm = await UntilAsync(() => Current<frmUserLoginRegister>());
                await SubClickAsync(frm, "Term & Condition");
                var frmTerms = await UntilAsync(() => Current<frmTermsAndConditions>());
                await UntilAsync(() => Find<CustomizeXWebView>(frmTerms, w => ((string)w.FillControlValue).Contains("<h2>Terms and Conditions</h2>")));
                // Returns from the terms page to the register form before its fields are filled.
                await On(() => frm.Navigation.PopAsync());
                foreach (var (varField, obj) in new (string, object)[] { ("charEmail", varEmail), ("charPassword", "pw12"), ("charPasswordCfm", "pw12"), ("varUserNm", "Tmpl"), ("blnIsReadRegTerm", true) })
                    await SubSetAsync(frm, varField, obj);
                // "No" leaves the form; "Yes" registers (a second registration of the email would be refused).
                foreach (string varAnswer in new[] { "No", "Yes" })
                {
                    await SubClickAsync(frm, "Register Now");
                    await SubClickAsync(frm, varAnswer);
                }
                // Register Now being enabled again shows the confirmed registration has finished.
                await UntilAsync(() => Find<CustomizeXButton>(frm, b => b.Text == "Register Now" && b.IsEnabled));
                Assert.Equal("Message", await On(() => ((CustomizeXTabControl)frm.Content).SelectedTabPage.Title));
                Assert.DoesNotContain(HostLog.Lines.Skip(intFrom), l => l.Contains("already registered"));
                // Login now must sign in the user just created, so charUserID becomes that email.
                await SubClickAsync(frm, "Login now");
                await UntilAsync(() => Application.Current.MainPage as FrmRoot);
                Assert.Equal(varEmail, charUserID);
            }
            finally { await SubRestoreAsync(); }
        }

        [Fact]
        public async Task ForgotPasswordSendsACodeThatVerifiesAndResetsThePassword()
        {
            int intFrom = await FntStartAsync();
            var tee = new Tee();
            // The verification code appears only in what the service prints, so the console is
            // captured from here on.
            Console.SetOut(tee);
            try
            {
                var frmLogin = await FntShowLoginAsync(true);
                await SubClickAsync(frmLogin, "Forgot Password");
                var frm = await UntilAsync(() => Current<frmForgotPassword>());
                var pnl = (CustomizeXPanel)frm.Content;
                await Do(() => ((CustomizeXTextBox)pnl.FntFindControlByID("txtEmail")).Text = "demo@demo.com");
                await SubClickAsync(frm, "Retrieve Password");
                // Pulls the six-digit code out of the captured mail line; each digit then goes
                // into its own box, txtCode1 to txtCode6.
                string varCode = (await UntilAsync(() => Regex.Match(tee.Text, @"Mail to demo@demo\.com: your verification code is (\d{6})") is { Success: true } m ? m : null)).Groups[1].Value;
                await UntilAsync(() => pnl.FntFindControlByID("pnlContent").IsVisible ? pnl : null);
                await Do(() => { for (int i = 0; i < 6; i++) ((CustomizeXTextBox)pnl.FntFindControlByID("txtCode" + (i + 1))).Text = varCode.Substring(i, 1); });
                await SubClickAsync(frm, "Verify");
                // Differing passwords are refused by the server; matching ones reset it (to the same one).
                foreach (string varCfm in new[] { "987654321", "123456789" })
                {
                    await SubSetAsync(frm, "charPassword", "123456789");
                    await SubSetAsync(frm, "charPasswordCfm", varCfm);
                    await SubClickAsync(frm, "Confirm");
                }
                // The first pass sends mismatched passwords, so the server's refusal must appear
                // in the log.
                await FntLineAsync(intFrom, "do not match");
                // The reset is complete when the navigation returns to the login page this test
                // showed.
                await UntilAsync(() => Application.Current.MainPage is NavigationPage nav && nav.CurrentPage == frmLogin ? nav : null);
            }
            finally
            {
                // The console goes back to its original writer before restoring, so later tests do
                // not print into this buffer.
                Console.SetOut(tee.Out);
                await SubRestoreAsync();
            }
        }

        [Fact]
        public async Task GuestLoginLogsInTheDemoAccount()
        {
            await FntStartAsync();
            try
            {
                await SubClickAsync(await FntShowLoginAsync(true), "Guest Login");
                await UntilAsync(() => Application.Current.MainPage as FrmRoot);
                Assert.Equal("demo@demo.com", charUserID);
            }
            finally { await SubRestoreAsync(); }
        }

        [Fact]
        public async Task WebViewAndReportOpenAndLoadForACaller()
        {
            await FntStartAsync();
            // The root page is a master-detail page; the new pages are pushed onto its detail
            // navigation stack.
            var nav = (NavigationPage)((MasterDetailPage)pgRoot).Detail;
            var frmWeb = await On(() => new frmWebView("http://127.0.0.1:1/help.html", "Help"));
            await On(() => nav.PushAsync(frmWeb));
            // Only the web view's source URL is checked, not whether any page loaded from it.
            Assert.Equal("http://127.0.0.1:1/help.html", (await UntilAsync(() => frmWeb.WebView.Source as UrlWebViewSource)).Url);
            var frmReport = await On(() => new CountryReport());
            await On(() => nav.PushAsync(frmReport));
            // The search button is found by its icon glyph text; a country label appearing shows
            // the report loaded its rows.
            await SubClickAsync(frmReport, MeteorGeneralXF.Public.FontAwesome.FASearch);
            await UntilAsync(() => Find<CustomizeXLabel>(frmReport, l => l.Text == "Malaysia"));
            // Pops back to the detail's root so later tests find the navigation as it was.
            await On(() => nav.PopToRootAsync());
            await MainLoop.WaitIdleAsync();
        }
    }
}
