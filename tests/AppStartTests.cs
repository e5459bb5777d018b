using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AndroidHost;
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
        public async Task LoginPageOffersRetryWithNoServerThenLogsInToTheRootPage()
        {
            await AppSession.StartAsync();

            Assert.Equal("[page] frmUNDILogin \"Login\"", AppSession.NoServerLines[0]);
            Assert.Contains(AppSession.NoServerLines, l => l.StartsWith("[banner] Warning - OnAppearing | "));
            Assert.True(AppSession.NoServerRetryVisible);
            Assert.Equal("frmUNDIRoot", Application.Current.MainPage.GetType().Name);
            Assert.IsType<frmInfo>(AppSession.Current<Page>());
        }
    }
}
