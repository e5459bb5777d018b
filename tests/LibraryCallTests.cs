/*
 * Calls library functions directly after AppSession.StartAsync and checks their results. These
 * cover a web page fetched and queried by CSS selector, a data retrieval whose response splits a
 * character between two reads, the share, scan and audio calls, and a downloaded theme loaded into
 * the static theme values. FntServe gives the HTTP tests a local server that answers one request.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using AndroidHost;
using MeteorGeneralXF.Public;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Public;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    // Library calls that no page makes, as a caller makes them in the running app.
    public class LibraryCallTests
    {
        // Serves an HTML page on 127.0.0.1 to one request, as a web site would; the body comes in two writes, split at intSplitAt bytes.
        static string FntServe(string varHtml, int intSplitAt = -1)
        {
            // Port 0 lets the system pick a free port, which the returned URL carries; the
            // listener stops after its first client, so each server answers once.
            var lsn = new TcpListener(IPAddress.Loopback, 0);
            lsn.Start();
            _ = Task.Run(async () =>
            {
                using var tcp = await lsn.AcceptTcpClientAsync();
                lsn.Stop();
                using var stm = tcp.GetStream();
                var rdr = new StreamReader(stm, Encoding.ASCII);
                // Reads request lines up to the blank line that ends the header; the request is
                // not examined further, so any path gets the page.
                while (!string.IsNullOrEmpty(await rdr.ReadLineAsync())) { }
                byte[] arrBody = Encoding.UTF8.GetBytes(varHtml);
                byte[] arrHead = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + arrBody.Length + "\r\nConnection: close\r\n\r\n");
                // intCut counts the header plus the first part of the body. With intSplitAt -1 the
                // whole body goes in the first write and the second is empty; with intSplitAt 5
                // the first write ends after five body bytes.
                int intCut = arrHead.Length + (intSplitAt < 0 ? arrBody.Length : intSplitAt);
                await stm.WriteAsync(arrHead.Concat(arrBody).ToArray().AsMemory(0, intCut));
                // The pause lets the client read the first part on its own before the rest
                // arrives.
                await Task.Delay(200);
                await stm.WriteAsync(arrBody.AsMemory(intCut - arrHead.Length));
                // Shutting down the send side ends the response; the request stream is then
                // drained before the connection is disposed.
                tcp.Client.Shutdown(SocketShutdown.Send);
                await rdr.ReadToEndAsync();
            });
            return "http://127.0.0.1:" + ((IPEndPoint)lsn.LocalEndpoint).Port + "/rates.html";
        }

        [Fact]
        public async Task WebPageIsLoadedThenTagsSelectedAndTheirTextRead()
        {
            await AppSession.StartAsync();
            string varUrl = FntServe("<html><body><table><tr><td class='rate'>4.10</td><td>x</td><td class='rate'>3.25</td></tr></table></body></html>");
            var doc = await ModGenPub.FntGetWebPage(varUrl);
            // Only the two cells with class rate match, and their text comes back in document
            // order.
            var cells = ModGenPub.FntSelectTagsOnWebPage(doc, "td.rate");
            Assert.Equal(new[] { "4.10", "3.25" }, ModGenPub.FntGetTagValueOnWebPage(cells).ToArray());
        }

        // A character whose bytes come in two reads is read whole.
        [Fact]
        public async Task RetrieveDataReadsACharacterSplitAcrossReads()
        {
            await AppSession.StartAsync();
            string varBody = JsonConvert.SerializeObject("{'Result':{'Tbl':[{'varNm':'Caf\u00e9 \u20ac5'}]}}");
            string varUrl = FntServe(varBody, Encoding.UTF8.GetByteCount(varBody.Substring(0, varBody.IndexOf('\u20ac'))) + 1);
            var oc = await ModLibPublic.FntGeneralRetrieveData(null, new clsCustomizeCTS(), varUrl, ModLibVariable.EnmRetrieveDataBehaviour.Online, new() { "" }, new() { "Tbl" }
                , new() { "" }, new() { null }, new() { "F" }, new() { "C" }, new() { null }, new() { null }, new() { 0 }, new() { null }, new() { 0 }, new() { 0 });
            Assert.Equal("Caf\u00e9 \u20ac5", (string)oc[0][0]["varNm"]);
        }

        [Fact]
        public async Task ShareScanAndAudioGoThroughTheDeviceStandIns()
        {
            await AppSession.StartAsync();
            // Console output is captured to read what the share call writes, and the old writer is
            // put back even if the call throws.
            var twOut = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { await ModGenPub.ShareLink("http://127.0.0.1/ride/7", "Join my ride", "UNDI509"); }
            finally { Console.SetOut(twOut); }
            Assert.Contains("[share] UNDI509 | Join my ride | http://127.0.0.1/ride/7" + Environment.NewLine, sw.ToString());

            Assert.Equal("", await ModLibPublic.FntCallCameraBarCodeScanner());

            var tcsPlayed = new TaskCompletionSource<bool>();
            // The callback reports whether it runs on the main thread; the test allows five
            // seconds for it.
            await ModLibPublic.SubPlayAudio("notify.mp3", () => tcsPlayed.SetResult(!Device.IsInvokeRequired));
            Assert.True(await tcsPlayed.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public async Task ThemeDownloadedFromTheServiceIsLoadedIntoTheThemeVariables()
        {
            await AppSession.StartAsync();
            // Every writable public static property of ModGenVariable's nested types is saved here
            // and put back in finally, so the loaded themes do not carry into other tests.
            var arrProps = typeof(ModGenVariable).GetNestedTypes().SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Static)).Where(p => p.CanWrite).ToArray();
            var arrSaved = arrProps.Select(p => p.GetValue(null)).ToArray();
            try
            {
                await ModGenPub.SubDownloadTheme();
                // SubLoadTheme runs on the main loop; theme 2 and then theme 1 must each set their
                // own values.
                await MainLoop.InvokeAsync(() => { ModGenPub.SubLoadTheme(2); return true; });
                Assert.Equal(Color.FromHex("#3F51B5"), ModGenVariable.MeteorColor.Primary);
                Assert.Equal(16, ModGenVariable.MeteorFontSize.Normal);
                Assert.Equal(new Thickness(15, 10, 15, 10), ModGenVariable.MeteorPadding.Page);
                Assert.Equal(8, ModGenVariable.MeteorSpacing.Page);
                await MainLoop.InvokeAsync(() => { ModGenPub.SubLoadTheme(1); return true; });
                Assert.Equal(Color.FromHex("#0097A7"), ModGenVariable.MeteorColor.PrimaryDark);
            }
            finally
            {
                for (int i = 0; i < arrProps.Length; i++) arrProps[i].SetValue(null, arrSaved[i]);
            }
        }
    }
}
