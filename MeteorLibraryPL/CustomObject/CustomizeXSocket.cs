/*
 * Keeps a TCP connection to Server and Port, sends an optional payload on connect, and splits the
 * incoming byte stream into messages that end with character 3, raised through DataReceived.
 * SubConnectAndStartListen connects, sends the payload, sets IsConnected and starts
 * SubAcceptNextMessage. That loop reads until a message ends, raises it and starts over. Setting
 * IsConnected raises ConnectionStatusChanged, whose own handler runs the heartbeat loop.
 * intConnectNo ties each read loop to one connection, so loops left from an earlier connect stop
 * by themselves.
 */
using MeteorLibraryPL.Class;
using MeteorLibraryPL.Public;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MeteorLibraryPL.CustomObject
{
    public class CustomizeXSocket : Sockets.Plugin.TcpSocketClient
    {
        #region Events region

        /// <summary>
        /// The public add and remove accessors forward to private event fields, so subscribers of
        /// both events are held there.
        /// </summary>
        public event ModLibVariable.SocketDataReceivedEventHandler DataReceived
        {
            add
            {
                EventDataReceived += value;
            }
            remove
            {
                EventDataReceived -= value;
            }
        }

        public event EventHandler ConnectionStatusChanged
        {
            add
            {
                EventConnectionStatusChanged += value;
            }
            remove
            {
                EventConnectionStatusChanged -= value;
            }
        }

        #endregion Events region

        #region Private region

        /// <summary>
        /// Last payload sent. Setting the same text again is skipped; each connect clears it first,
        /// so a reconnect with an identical payload sends it again.
        /// </summary>
        private string varOGData = "";
        private bool blnIsConnected = false;
        /// <summary>
        /// Set while the heartbeat loop runs, so a further true assignment of IsConnected does not
        /// start a second loop.
        /// </summary>
        private bool blnIsHeartbeatRunning = false;
        /// <summary>
        /// Raised on each connect attempt. Each read loop remembers the value it started with and
        /// stops once the value differs.
        /// </summary>
        private int intConnectNo = 0;
        /// <summary>
        /// Timeout source for the read in progress; a new one is made for every read.
        /// </summary>
        private clsCustomizeCTS ctsReceive;

        #region Events member region

        private event ModLibVariable.SocketDataReceivedEventHandler EventDataReceived;

        private event EventHandler EventConnectionStatusChanged;

        private void OnDataReceived(string varData)
        {
            if (EventDataReceived != null)
            {
                // Splits the accumulated text on character 3 and drops empty pieces. Text A, char
                // 3, B, char 3 gives the two items A and B.
                EventDataReceived(this, new SocketDataReceivedEventArgs(varData.Split((char)3).Where(str=>str != "").ToArray()));
            }
        }

        private void OnConnectionStatusChanged()
        {
            if(EventConnectionStatusChanged != null)
            {
                EventConnectionStatusChanged(this, new EventArgs());
            }
        }

        #endregion Events member region

        #endregion Private region

        #region Public region

        public int Port { get; set; }

        /// <summary>
        /// Store the domain / IP address for the target socket.
        /// </summary>
        public string Server { get; set; } = "";

        /// <summary>
        /// Get the <see cref="Socket"/> connection is connected or not, also can be used to initialize a socket's connection.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // True only when the flag is set and the underlying socket also reports Connected,
                // so the value can turn false without any assignment.
                return blnIsConnected && IsTcpClientConnected;
            }
            // Every assignment raises ConnectionStatusChanged, even when the value does not
            // change. A true assignment starts the heartbeat loop unless one is still running.
            set
            {
                blnIsConnected = value;
                OnConnectionStatusChanged();
            }
        }

        public int BufferSize { get; set; }

        #endregion Public region

        /// <summary>
        /// The buffer size goes to the base client and also sizes each read. The socket subscribes
        /// to its own ConnectionStatusChanged so status changes drive the heartbeat.
        /// </summary>
        public CustomizeXSocket(string varHostName, int intPort, int intBuffSize) : base(intBuffSize)
        {
            Server = varHostName;
            Port = intPort;
            BufferSize = intBuffSize;

            this.ConnectionStatusChanged += CustomizeXSocket_ConnectionStatusChanged;
        }

        private async void CustomizeXSocket_ConnectionStatusChanged(object sender, EventArgs e)
        {
            try
            {
                if (IsConnected && !blnIsHeartbeatRunning)
                {
                    blnIsHeartbeatRunning = true;
                    while (IsConnected)
                    {
                        // Repeats every 30000 ms while connected. Awaiting the ContinueWith result
                        // waits for the delay and for SubSendHeartbeat to return its task, not for
                        // the write inside that task.
                        await Task.Delay(30000).ContinueWith<Task>(SubSendHeartbeat);
                    }
                    blnIsHeartbeatRunning = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Methods to send outgoing data to the connected <see cref="Socket"/>.
        /// </summary>
        private string OutGoingData
        {
            get
            {
                return varOGData;
            }
            set
            {
                if (value != varOGData)
                {
                    varOGData = value;
                    SubSendOutGoingData();
                }
            }
        }

        private async void SubSendOutGoingData()
        {
            try
            {
                // Every payload is sent as UTF-8 with the text json: in front.
                var buffer = Encoding.UTF8.GetBytes("json:" + OutGoingData);
                await WriteStream.WriteAsync(buffer, 0, buffer.Length);
                await WriteStream.FlushAsync();
            }
            catch (Exception)
            {
                // A failed send leaves the client marked disconnected, as a failed connect does.
                IsConnected = false;
            }
        }

        /// <summary>
        /// Connect to target socket, can be assigned a JsonData which is to be send out to the connected socket.
        /// </summary>
        /// <param name="varOGData"></param>
        public async Task SubConnectAndStartListen(string varOGData = "")
        {
            try
            {
                // Closes an existing connection before opening a new one.
                if (IsConnected)
                {
                    await SubDisconnect();
                }

                // Raised before connecting, so a read loop from the previous connection sees a
                // different number and returns.
                intConnectNo++;
                await this.ConnectAsync(Server, Port);

                // The parameter shadows the field. The field is cleared first, then the parameter
                // goes through OutGoingData, which sends it unless it is empty, as with the
                // default.
                this.varOGData = "";
                OutGoingData = varOGData;

                // Raising the status here starts the heartbeat; the read loop starts only
                // afterwards.
                IsConnected = true;

                SubAcceptNextMessage();

            }
            catch (Exception)
            {
                IsConnected = false;
            }
        }

        /// <summary>
        /// Disconnect the current socket connection.
        /// </summary>
        public async Task SubDisconnect()
        {
            try
            {
                // Does nothing when already disconnected; a failure during DisconnectAsync still
                // clears the flag.
                if (IsConnected)
                {
                    await DisconnectAsync();

                    IsConnected = false;
                }
            }
            catch (Exception)
            {
                IsConnected = false;
            }
        }

        private bool IsTcpClientConnected
        {
            get
            {
                try
                {
                    // Reads the base client's backing object through ModLibPublic helpers. For a
                    // System.Net.Sockets.TcpClient its Client is taken first, and the Connected
                    // value of the result is returned. Any exception makes the answer false.
                    var tc = ModLibPublic.FntRetrievePrivateField(this, typeof(Sockets.Plugin.TcpSocketClient), "_backingTcpClient");
                    if(tc.GetType().FullName == "System.Net.Sockets.TcpClient")
                    {
                        tc = ModLibPublic.FntRetrievePrivateProperty(tc, tc.GetType(), "Client");
                    }
                    var conn = ModLibPublic.FntRetrievePrivateProperty(tc, tc.GetType(), "Connected");;

                    return (bool)conn;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Calls Close on the read stream; the read timeout calls this while a read is still
        /// pending.
        /// </summary>
        public void Close()
        {
            var rs = this.ReadStream;
            ModLibPublic.FntRetrievePrivateMethod(rs, rs.GetType(), "Close", new object[0]);
        }

        /// <summary>
        /// Loop to accept the next message from the <see cref="Sockets.ITcpSocketClient"/>.
        /// </summary>
        private async void SubAcceptNextMessage()
        {
            // A loop left from a connection that a reconnect replaced leaves the new one alone.
            var intThisConnectNo = intConnectNo;
            try
            {
                var varData = "";
                // Keeps the bytes of a character split across reads until the next read.
                var dcdUTF8 = Encoding.UTF8.GetDecoder();
                // One char array can hold the decoded text of any single read, because it is sized
                // for the most characters that BufferSize bytes can yield.
                var arrChar = new char[Encoding.UTF8.GetMaxCharCount(BufferSize)];

                while (true)
                {
                    var buffer = new byte[BufferSize];                    
                    // Each read gets 300 seconds. If the read has not finished when the source
                    // cancels, the callback closes the read stream, but only for the current
                    // connection and only while it is connected.
                    ctsReceive = new clsCustomizeCTS(TimeSpan.FromSeconds(300));

                    ctsReceive.Token.Register(() =>
                    {
                        if (ctsReceive.IsRunning)
                        {
                            if (IsConnected && intThisConnectNo == intConnectNo)
                            {
                                Close();
                            }
                        }
                    });

                    // IsRunning stays true only while the read is pending, so the Cancel after a
                    // finished read runs the callback without closing anything.
                    ctsReceive.IsRunning = true;

                    var intRead = await ReadStream.ReadAsync(buffer, 0, BufferSize, ctsReceive.Token);
                    // If a reconnect happened during the read, this loop returns without touching
                    // the new connection.
                    if (intThisConnectNo != intConnectNo) return;

                    ctsReceive.IsRunning = false;

                    ctsReceive.Cancel();

                    await ReadStream.FlushAsync();

                    if (intRead > 0)
                    {
                        // Decodes the intRead bytes, then removes any NUL characters.
                        varData = varData + new string(arrChar, 0, dcdUTF8.GetChars(buffer, 0, intRead, arrChar, 0)).Replace('\0'.ToString(), "");
                        // A message is complete when its last character is 3. For text x followed
                        // by 3, of length 2, the search from index 1 finds 1, and 1 + 1 equals 2.
                        // Otherwise reading continues and the text keeps growing.
                        if(varData.IndexOf((char)03, varData.Length - 1) + 1 == varData.Length)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Zero bytes read means the stream has ended, so the client disconnects
                        // and no data is raised.
                        await DisconnectAsync();
                        IsConnected = false;
                        break;
                    }
                }

                if (IsConnected)
                {
                    // Data is raised only while still connected; then a new loop with fresh
                    // buffers waits for the next message.
                    OnDataReceived(varData);
                    SubAcceptNextMessage();
                }
            }
            catch (Exception)
            {
                // Errors from a replaced connection are ignored. Otherwise the client tries to
                // disconnect and always ends marked disconnected.
                if (intThisConnectNo != intConnectNo) return;
                try
                {
                    if (IsConnected)
                    {
                        await SubDisconnect();
                    }
                }
                catch (Exception) { }

                IsConnected = false;
            }
        }

        /// <summary>
        /// The parameter is the finished delay task passed in by ContinueWith and is not used.
        /// Sends the text heartbeat, without the json: prefix, only while connected.
        /// </summary>
        private async Task SubSendHeartbeat(Task tDelay)
        {
            if (IsConnected)
            {
                var buffer = Encoding.UTF8.GetBytes("heartbeat");
                await WriteStream.WriteAsync(buffer, 0, buffer.Length);
                await WriteStream.FlushAsync();
            }
        }
    }
}
