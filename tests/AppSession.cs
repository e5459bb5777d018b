using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.CustomControl;
using MeteorLibraryPL.Interface;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Tests
{
    // One service replacement and one app for the whole run, the app started by the launcher as Android starts it.
    static class AppSession
    {
        static readonly Lazy<int> lzPort = new Lazy<int>(() =>
        {
            int intPort = FreePort();
            WebService.Program.Start(intPort);
            return intPort;
        });
        static Task tskStart;

        public static bool NoServerRetryVisible { get; private set; }
        public static string[] NoServerLines { get; private set; }

        public static int FreePort()
        {
            var lsn = new TcpListener(IPAddress.Loopback, 0);
            lsn.Start();
            int intPort = ((IPEndPoint)lsn.LocalEndpoint).Port;
            lsn.Stop();
            return intPort;
        }

        // Points HttpClient at the shared service replacement.
        public static void UseService() => HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + lzPort.Value, true);

        // First with no server answering (the login page offers Retry), then Retry with the service: the root page.
        public static Task StartAsync() => tskStart ??= SubStartAsync();

        static async Task SubStartAsync()
        {
            int intPort = lzPort.Value;
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort(), true);
            MainLoop.EnsureStarted();
            HostLog.Clear();
            Launcher.Start(typeof(UNDI509XF.Droid.MainActivity));
            var btnRetry = await UntilAsync(() => Current<ContentPage>() is CustomizeXContentPage pg
                ? pg.AllViews.OfType<CustomizeXButton>().FirstOrDefault(b => b.Text == "Retry" && b.IsVisible) : null);
            await MainLoop.WaitUntilAsync(() => HostLog.Lines.Any(l => l.StartsWith("[banner]")));
            NoServerRetryVisible = btnRetry != null;
            NoServerLines = HostLog.Lines.ToArray();
            UseService();
            await Click(btnRetry);
            await UntilAsync(() => Current<Page>() is UNDI509XF.Pages.frmInfo ? "" : null, 30000);
        }

        // The page on screen: the top of the navigation stack inside MainPage or a MasterDetailPage's Detail.
        public static T Current<T>() where T : Page
        {
            Page pg = Application.Current?.MainPage;
            while (true)
            {
                if (pg is MasterDetailPage md) pg = md.Detail;
                else if (pg is NavigationPage nav) pg = nav.CurrentPage;
                else return pg as T;
            }
        }

        // Waits (off the loop) until a value read on the loop is not null.
        public static async Task<T> UntilAsync<T>(Func<T> fn, int intTimeoutMs = 15000) where T : class
        {
            for (var dt = DateTime.UtcNow.AddMilliseconds(intTimeoutMs); DateTime.UtcNow < dt; await Task.Delay(50))
            {
                var value = await MainLoop.InvokeAsync(fn);
                if (value != null) return value;
            }
            throw new TimeoutException("Waited in vain; last lines: " + string.Join(" / ", HostLog.Lines.TakeLast(5)));
        }

        public static Task Click(Button btn) => MainLoop.InvokeAsync(() => { ((IButtonController)btn).SendClicked(); return true; });

        // An element and all below it (dialogs, web views and grid cells too), and the first of type T that fits.
        public static System.Collections.Generic.IEnumerable<Element> Walk(Element el) => new[] { el }.Concat(((IElementController)el).LogicalChildren.SelectMany(Walk));
        public static T Find<T>(Element el, Func<T, bool> fn) where T : Element => Walk(el).OfType<T>().FirstOrDefault(fn);
    }

    // Posts one row under a table name, as a listing control does.
    class Posted : InterListing
    {
        public Posted(string table, JObject jRow) { JsonPostDataTableName = table; ItemSourceJSon = new JArray(jRow); }
        public JArray ItemSourceJSon { get; set; }
        public string JsonPostDataTableName { get; set; }
        public void SubUpdateItem(int i, bool b, params View[] v) { }
        public Layout<View> Header => null;
        public System.Collections.Generic.List<View> SortedChildren => null;
        public Task SubScrollToTop(Element e) => Task.CompletedTask;
    }
}
