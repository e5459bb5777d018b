// Stand-in for the Sockets.Plugin package (rda.SocketsForPCL), which no registry serves: the TCP
// client that CustomizeXSocket derives from, on System.Net.Sockets. CustomizeXSocket reads the
// private field _backingTcpClient by reflection, so its name and type stay.
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sockets.Plugin
{
    public class TcpSocketClient
    {
        private TcpClient _backingTcpClient;
        private readonly int _bufferSize;
        private Stream _stream;

        public TcpSocketClient(int bufferSize)
        {
            _bufferSize = bufferSize;
        }

        public Stream ReadStream => _stream;

        public Stream WriteStream => _stream;

        public async Task ConnectAsync(string address, int port)
        {
            _backingTcpClient = new TcpClient { ReceiveBufferSize = _bufferSize, SendBufferSize = _bufferSize };
            await _backingTcpClient.ConnectAsync(address, port);
            _stream = _backingTcpClient.GetStream();
        }

        public Task DisconnectAsync()
        {
            _backingTcpClient?.Close();
            return Task.CompletedTask;
        }
    }
}
