using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Tests.Shared;
using WelviTec.UDP;
using WelviTec.Websocket.Server;
using Xunit;
using ClientWebSocketWrapper = WelviTec.Websocket.Client.WebSocket;

namespace Tests.P001
{
    public class WelviTecTests
    {
        static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(10000)));
            return await task;
        }

        [Fact]
        public async Task ServerReportsConnectMessageAndClose()
        {
            ushort port = (ushort)TestEnvironment.FreeTcpPort();
            WebSocketServer server = new WebSocketServer(port);
            var connected = new TaskCompletionSource<System.Net.WebSockets.WebSocket>();
            var received = new TaskCompletionSource<string>();
            var closed = new TaskCompletionSource<bool>();
            server.SocketConnected += (s, socket) => connected.TrySetResult(socket);
            server.MessageReceived += (s, e) => received.TrySetResult(e.Message);
            server.Closed += (s, e) => closed.TrySetResult(e.ClosedWebSocket != null);
            Assert.True(await server.start());
            try
            {
                using (ClientWebSocket client = new ClientWebSocket())
                {
                    await client.ConnectAsync(new Uri("ws://localhost:" + port + "/"), CancellationToken.None);
                    await Within(connected.Task);
                    byte[] bytes = Encoding.UTF8.GetBytes("{\"hello\":1}");
                    await client.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
                    Assert.Equal("{\"hello\":1}", await Within(received.Task));
                    await client.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                    Assert.True(await Within(closed.Task));
                }
            }
            finally
            {
                server.stop();
            }
        }

        [Fact]
        public async Task ServerAcceptsAfterAFailedHandshake()
        {
            ushort port = (ushort)TestEnvironment.FreeTcpPort();
            WebSocketServer server = new WebSocketServer(port);
            var connected = new TaskCompletionSource<bool>();
            server.SocketConnected += (s, socket) => connected.TrySetResult(true);
            await server.start();
            try
            {
                // An upgrade request without a websocket key fails the handshake.
                using (var tcp = new System.Net.Sockets.TcpClient("localhost", port))
                {
                    byte[] request = Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: localhost\r\nConnection: Upgrade\r\nUpgrade: websocket\r\n\r\n");
                    await tcp.GetStream().WriteAsync(request, 0, request.Length);
                    await Task.Delay(500);
                }
                using (ClientWebSocket client = new ClientWebSocket())
                using (var timeout = new CancellationTokenSource(10000))
                {
                    await client.ConnectAsync(new Uri("ws://localhost:" + port + "/"), timeout.Token);
                    Assert.True(await Within(connected.Task));
                }
            }
            finally
            {
                server.stop();
            }
        }

        [Fact]
        public async Task ClientSendsAndReceivesThroughServer()
        {
            ushort port = (ushort)TestEnvironment.FreeTcpPort();
            WebSocketServer server = new WebSocketServer(port);
            // The server answers every message on the socket it came from.
            server.MessageReceived += async (s, e) =>
            {
                byte[] answer = Encoding.UTF8.GetBytes("echo:" + e.Message);
                await e.WebSocket.SendAsync(new ArraySegment<byte>(answer), WebSocketMessageType.Text, true, CancellationToken.None);
            };
            await server.start();
            ClientWebSocketWrapper client = new ClientWebSocketWrapper();
            try
            {
                var answer = new TaskCompletionSource<string>();
                var closed = new TaskCompletionSource<string>();
                client.MessageReceived += (s, e) => answer.TrySetResult(e.Message);
                client.Closed += (s, e) => closed.TrySetResult(e.StatusDescription);
                await client.Connect("ws://localhost:" + port + "/", false);
                Assert.Equal(WebSocketState.Open, client.State);
                await client.AsyncSend("ping");
                Assert.Equal("echo:ping", await Within(answer.Task));
                await client.Disconnect("done");
                Assert.Equal("done", await Within(closed.Task));
            }
            finally
            {
                client.Dispose();
                server.stop();
            }
        }

        [Fact]
        public async Task UdpSenderReachesReceiver()
        {
            int port = TestEnvironment.FreeTcpPort();
            UdpReceiver receiver = new UdpReceiver(port);
            var messages = new BlockingCollection<string>();
            receiver.MessageReceived += (s, e) => messages.Add(e.Message);
            receiver.StartListen();
            UdpSender sender = new UdpSender(new IPEndPoint(IPAddress.Loopback, port));
            // Messages added before the sender runs go out in the order they were added.
            sender.AddMessage("first");
            sender.AddMessage("second");
            Task running = Task.Run(() => sender.Run());
            try
            {
                Assert.True(messages.TryTake(out string message, 10000));
                Assert.Equal("first", message);
                Assert.True(messages.TryTake(out message, 10000));
                Assert.Equal("second", message);
            }
            finally
            {
                sender.Close();
                receiver.Close();
            }
            await Within(running.ContinueWith(t => true));
        }
    }
}
