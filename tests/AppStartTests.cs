using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.CustomControl;
using UNDI509XF.Pages;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    // The whole test run keeps its SQLite file and device ID in a HOME of its own.
    static class TempHome
    {
        [ModuleInitializer]
        internal static void SubInit()
        {
            string strHome = Path.Combine(Path.GetTempPath(), "undi-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strHome);
            Environment.SetEnvironmentVariable("HOME", strHome);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(strHome, true); } catch (IOException) { } };
        }
    }

    // The start as Android makes it: the launcher creates the head's MainActivity and calls OnCreate.
    public class AppStartTests
    {
        [Fact]
        public async Task LauncherShowsLoginInNavigationPageAndItsShownShowsRetryAndWarningWithNoServer()
        {
            var lsn = new TcpListener(IPAddress.Loopback, 0);
            lsn.Start();
            int intPort = ((IPEndPoint)lsn.LocalEndpoint).Port;
            lsn.Stop();
            var prxOld = HttpClient.DefaultProxy;
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + intPort);
            try
            {
                MainLoop.EnsureStarted();
                HostLog.Clear();
                Launcher.Start(typeof(UNDI509XF.Droid.MainActivity));
                for (int i = 0; i < 200 && !HostLog.Lines.Any(l => l.StartsWith("[banner]")); i++) await Task.Delay(50);
                await MainLoop.WaitIdleAsync();

                var nav = Assert.IsType<NavigationPage>(Application.Current.MainPage);
                var pg = Assert.IsType<frmUNDILogin>(nav.CurrentPage);
                Assert.Equal("[page] frmUNDILogin \"Login\"", HostLog.Lines[0]);
                Assert.Contains(HostLog.Lines, l => l.StartsWith("[banner] Warning - OnAppearing | "));
                var lstButtons = await MainLoop.InvokeAsync(() => pg.AllViews.OfType<CustomizeXButton>().ToList());
                Assert.True(lstButtons.Single(b => b.Text == "Retry").IsVisible);
            }
            finally
            {
                HttpClient.DefaultProxy = prxOld;
            }
        }
    }
}
