/*
 * Tests library parts that need no page. These are a TCP client that sends a JSON payload on
 * connect and raises one event per received block, reconnects and the heartbeat on the main loop,
 * and a peer dropping before the first send. The rest cover a day-first date conversion, WSData
 * request building, picture sizes from header bytes, access rights, reference values, click
 * detection and combo box sources. The culture and the user session are put back in finally, and
 * the socket waits are bounded by Wait.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AndroidHost;
using MeteorLibraryPL.Class;
using MeteorLibraryPL.CustomObject;
using MeteorLibraryPL.Public;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    // The library's base jobs that run without pages: TCP client, WSData JSON, picture header, access rules.
    public class LibraryTests
    {
        /// <summary>
        /// Upper bound on each socket wait, so a hang fails the test instead of blocking it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        [Fact]
        public async Task SocketSendsJsonOnConnectRaisesOncePerBlockAndSeesPeerClose()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var sck = new CustomizeXSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 64);
                var blocks = new BlockingCollection<string[]>();
                // Continuations run asynchronously so the awaiting test does not resume inline
                // inside the socket's status event.
                var closed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                sck.DataReceived += (s, e) => blocks.Add(e.Data);
                // Only a change to disconnected completes closed.
                sck.ConnectionStatusChanged += (s, e) => { if (!sck.IsConnected) closed.TrySetResult(true); };

                // The connect task is started first and awaited only after the listener accepts,
                // since it cannot finish before then.
                var connect = sck.SubConnectAndStartListen("{\"k\":1}");
                using var peer = await listener.AcceptTcpClientAsync().WaitAsync(Wait);
                await connect.WaitAsync(Wait);
                var ns = peer.GetStream();
                // Twelve bytes is exactly "json:" (5) plus {"k":1} (7), the payload as the client
                // first writes it.
                var sent = new byte[12];
                await ns.ReadExactlyAsync(sent).AsTask().WaitAsync(Wait);
                Assert.Equal("json:{\"k\":1}", Encoding.UTF8.GetString(sent));
                Assert.True(sck.IsConnected);

                await ns.WriteAsync(Encoding.UTF8.GetBytes("one\u0003"));
                Assert.True(blocks.TryTake(out var first, Wait));
                Assert.Equal(new[] { "one" }, first);

                // A block split over two writes, holding two messages, comes as one event.
                await ns.WriteAsync(Encoding.UTF8.GetBytes("tw"));
                // The delay lets "tw" arrive as a read of its own, so the client must keep the
                // partial message until its terminator comes.
                await Task.Delay(100);
                await ns.WriteAsync(Encoding.UTF8.GetBytes("o\u0003three\u0003"));
                Assert.True(blocks.TryTake(out var second, Wait));
                Assert.Equal(new[] { "two", "three" }, second);

                peer.Close();
                await closed.Task.WaitAsync(Wait);
                Assert.False(sck.IsConnected);
                // No block was raised for the close itself.
                Assert.Empty(blocks);
            }
            finally
            {
                listener.Stop();
            }
        }

        // As the app runs it, on the main loop: each reconnect keeps its new connection and sends its payload again; one heartbeat loop stays.
        [Fact]
        public async Task SocketReconnectSendsPayloadAgainAndOneHeartbeatIn30Seconds()
        {
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var sck = new CustomizeXSocket("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 64);
            MainLoop.EnsureStarted();
            var sw = Stopwatch.StartNew();
            await MainLoop.InvokeAsync(() => sck.SubConnectAndStartListen("{}"));
            var peer = await listener.AcceptTcpClientAsync().WaitAsync(Wait);
            // Twenty reconnects follow, each made while the previous peer is still open. The old
            // peer is disposed only after the new connect call, and each new connection must be up
            // 50 ms later.
            for (int i = 0; i < 20; i++)
            {
                await MainLoop.InvokeAsync(() => sck.SubConnectAndStartListen("{}"));
                peer.Dispose();
                peer = await listener.AcceptTcpClientAsync().WaitAsync(Wait);
                await Task.Delay(50);
                Assert.True(await MainLoop.InvokeAsync(() => sck.IsConnected));
            }
            var sb = new StringBuilder();
            var buf = new byte[64];
            // The read window ends 32 seconds after the first connect: if the reconnect loop took
            // 3 seconds, reads go on for 29 more.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(32) - sw.Elapsed);
            try { for (int n; (n = await peer.GetStream().ReadAsync(buf, cts.Token)) > 0;) sb.Append(Encoding.UTF8.GetString(buf, 0, n)); }
            catch (OperationCanceledException) { }
            peer.Dispose();
            // Only the last connection is read: one payload and exactly one heartbeat, with
            // nothing from the earlier connections.
            Assert.Equal("json:{}heartbeat", sb.ToString());
            await MainLoop.InvokeAsync(() => sck.SubDisconnect());
        }

        // The peer drops once connected, before the payload is written (the loop is held, and the name lookup keeps the connect
        // from ending at once): the failed send leaves the client disconnected, no crash on the loop.
        [Fact]
        public async Task SocketPeerDroppingBeforeTheFirstSendLeavesItDisconnected()
        {
            MainLoop.EnsureStarted();
            var exBefore = MainLoop.LastError;
            using var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var sck = new CustomizeXSocket("localhost", ((IPEndPoint)listener.LocalEndpoint).Port, 64);
            // Everything up to the reset runs in a single main loop call, so work the connect
            // posts to the loop waits until the peer has gone.
            var tskConnect = await MainLoop.InvokeAsync<Task>(() =>
            {
                var tsk = sck.SubConnectAndStartListen("{}");
                using var peer = listener.AcceptTcpClient();
                // The private TcpClient inside the Sockets.Plugin client is read to see when the
                // TCP connect itself is done, before the connect task has written anything.
                var tc = (TcpClient)sck.FntRetrievePrivateField(typeof(Sockets.Plugin.TcpSocketClient), "_backingTcpClient");
                Assert.True(SpinWait.SpinUntil(() => tc.Connected, Wait));
                // A zero linger time makes Close reset the connection at once instead of closing
                // it gracefully.
                peer.LingerState = new LingerOption(true, 0);
                peer.Close();
                Thread.Sleep(200);
                return tsk;
            });
            await tskConnect.WaitAsync(Wait);
            await MainLoop.WaitIdleAsync();
            // An unchanged LastError means the failed send raised nothing unhandled on the loop.
            Assert.Same(exBefore, MainLoop.LastError);
            Assert.False(sck.IsConnected);
        }

        // A day-first device: before 03:00 the date is today's, after it tomorrow's.
        [Theory]
        [InlineData(1, 0)]
        [InlineData(10, 1)]
        public void IndianDatetimeOnDayFirstCulture(int intHour, int intDays)
        {
            var ciOld = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            // The input time is formatted by the current culture, so with en-GB its day comes
            // first, while the expected result is month-first.
            try { Assert.Equal(DateTime.Today.AddDays(intDays).ToString("MM/dd/yyyy"), ModLibPublic.FntIndianDatetime("", DateTime.Today.AddHours(intHour).ToString(), true)); }
            finally { CultureInfo.CurrentCulture = ciOld; }
        }

        [Fact]
        public void BuildJsonDataGivesParamsAndClassPropertyWithIndexFromSecondCall()
        {
            // Builds two WSData entries, one per item of the parallel lists. The first list's
            // value is split at commas, and a backslash inside a part becomes a comma: a,b\c gives
            // "a" and "b,c". The third list's "x,y" stays whole. Null items add no Params entry,
            // while null user, password and search key become empty strings. The object[,] holds
            // names in its first row and values in its second, giving PropX 5.
            var j = ModLibPublic.FntBuildJsonData(new ObservableCollection<string> { "a,b\\c", null }
                , new ObservableCollection<string> { "T0", "T1" }, new ObservableCollection<string> { "x,y", null }
                , new ObservableCollection<string> { null, "Adtn" }, new ObservableCollection<string> { "F0", "F1" }
                , new ObservableCollection<string> { "C0", "C1" }, new ObservableCollection<string> { "u", null }
                , new ObservableCollection<string> { "p", null }, new ObservableCollection<int> { 1, 2 }
                , new ObservableCollection<string> { "k", null }, new ObservableCollection<int> { 1, 3 }
                , new ObservableCollection<int> { 10, 20 }, null, null
                , new ObservableCollection<object[,]> { new object[,] { { "PropX" }, { 5 } }, null });

            // intTypeID tells which of the first five lists an item came from, 1 to 5 in argument
            // order, and the second entry's keys gain the suffix 1.
            var expected = JObject.Parse(@"{'WSData':[
 {'Params':[{'objValue':'a','intTypeID':'1'},{'objValue':'b,c','intTypeID':'1'},{'objValue':'T0','intTypeID':'2'},
   {'objValue':'x,y','intTypeID':'3'},{'objValue':'F0','intTypeID':'5'}]},
 {'ClassProperty':[{'PropX':5,'PropClassName':'C0','PropcharLoginUserID':'u','PropcharLoginUserPassword':'p',
   'PropintDocStatusNow':1,'PropvarSearchKey':'k','PropintCurrentPageNo':1,'PropintCountPerPage':10}]},
 {'Params1':[{'objValue':'T1','intTypeID':'2'},{'objValue':'Adtn','intTypeID':'4'},{'objValue':'F1','intTypeID':'5'}]},
 {'ClassProperty1':[{'PropClassName':'C1','PropcharLoginUserID':'','PropcharLoginUserPassword':'',
   'PropintDocStatusNow':2,'PropvarSearchKey':'','PropintCurrentPageNo':3,'PropintCountPerPage':20}]}]}");
            Assert.True(JToken.DeepEquals(expected, j), j.ToString());
        }

        [Theory]
        [InlineData("89504E470D0A1A0A0000000D49484452000001400000009F", 320, 159)]
        [InlineData("FFD8FFE000104A46494600010100000100010000FFC000110800F0014003", 320, 240)]
        [InlineData("4749463839612001100000", 288, 16)]
        [InlineData("424D0000000000000000000000000000000064000000CEFFFFFF", 100, 50)]
        public void PictureDimensionReadsHeader(string hex, int width, int height)
        {
            // Each case holds only the first bytes of a file, so the size must come from the
            // header alone.
            var size = clsPictureDimension.GetDimensions(new MemoryStream(Convert.FromHexString(hex)));
            Assert.Equal(new Size(width, height), size);
        }

        // Unknown data, or a JPEG whose frame lies past the bytes given, throws so the caller retries with the whole file.
        [Theory]
        [InlineData("0011223344556677")]
        [InlineData("FFD8FFE000104A464946")]
        public void PictureDimensionThrowsWhenSizeNotFound(string hex)
        {
            Assert.ThrowsAny<Exception>(() => clsPictureDimension.GetDimensions(new MemoryStream(Convert.FromHexString(hex))));
        }

        [Theory]
        [InlineData("Z", "Delete", true)]
        [InlineData("A", "Edit", true)]
        [InlineData("A", "Delete", false)]
        [InlineData("A", "Print", false)]
        public void CanAccessRightFollowsAdminThenListedKey(string varStatus, string varKey, bool blnExpected)
        {
            // Status "Z" expects true even for Delete, which the list marks false; otherwise the
            // listed blnHaveAR decides, and an unlisted key gives false.
            var (jUserInfo, jAccessRight) = (ModLibVariable.UserInfo, ModLibVariable.UserAccessRight); // the app's session, put back after
            ModLibVariable.UserInfo = JArray.Parse("[{'charStatus':'" + varStatus + "','intUserID':1}]");
            ModLibVariable.UserAccessRight = JArray.Parse("[{'varKeys':'Edit','blnHaveAR':true},{'varKeys':'Delete','blnHaveAR':false}]");
            try { Assert.Equal(blnExpected, ModLibPublic.FntCanAccessRight(varKey)); }
            finally { (ModLibVariable.UserInfo, ModLibVariable.UserAccessRight) = (jUserInfo, jAccessRight); }
        }

        [Theory]
        [InlineData("Lang", "EN")]
        [InlineData("Missing", "")]
        public void RefControlValueByKey(string varKey, string varExpected)
        {
            // A key missing from RefControl returns an empty string rather than null.
            ModLibVariable.RefControl = JArray.Parse("[{'varKeys':'Lang','varValue':'EN'},{'varKeys':'Theme','varValue':'2'}]");
            Assert.Equal(varExpected, ModLibPublic.FntRetrieveRefControlValue(varKey));
        }

        [Theory]
        [InlineData(0, 0, 100, true)]
        [InlineData(5, -5, 100, true)]
        [InlineData(10, 0, 100, false)]
        [InlineData(0, -12, 100, false)]
        [InlineData(5, 5, 400, false)]
        public void IsClickWithinDistanceAndTime(double dx, double dy, long lngTimeUsed, bool blnExpected)
        {
            // The limits are 10 in distance and 300 in time: a move of 10 on one axis already
            // fails, as does a tap that took 400.
            Assert.Equal(blnExpected, ModLibPublic.FntRetrieveIsClickDistance(new Point(50, 50), new Point(50 + dx, 50 + dy), 10, lngTimeUsed, 300));
        }

        [Theory]
        [InlineData(-1, "[{'strDisplayMember':'A','lngValueMember':1},{'strDisplayMember':'A','lngValueMember':2},{'strDisplayMember':'B','lngValueMember':3}]")]
        [InlineData(1, @"[{'strDisplayMember':'A','lngValueMember':1,'blnIsDefault':false},{'strDisplayMember':'A','lngValueMember':2,'blnIsDefault':true},
                          {'strDisplayMember':'B','lngValueMember':3,'blnIsDefault':false}]")]
        public void ComboBoxSourcePairsEachTextWithItsValue(int intDefaultIndex, string varExpected)
        {
            // With index -1 no item gets blnIsDefault, and with 1 only the second item gets true;
            // the repeated text A keeps each of its own values.
            var j = ModLibPublic.FntGenerateComboBoxSource(new List<string> { "A", "A", "B" }, new List<object> { 1, 2, 3 }, intDefaultIndex);
            Assert.True(JToken.DeepEquals(JArray.Parse(varExpected), j), j.ToString());
        }
    }
}
