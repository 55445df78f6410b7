using Knx150ClientApi;
using Knx150ClientApi.Helper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests.P016
{
    /// <summary>
    /// Starts the gateway in this process as the console's "start" does (Program.startService) on a
    /// free loopback port, against the database knxconsole150_tests of the cluster start-db.sh runs,
    /// with an in-memory KNX bus (Falcon stand-in) that knows one tunnel and one USB interface.
    /// </summary>
    public sealed class KnxConsoleFixture : IDisposable
    {
        internal const string DefaultClient = "knxclient";
        internal const string DefaultPassword = "knxclient";
        internal const string DbName = "knxconsole150_tests";

        internal readonly string Home = Path.Combine(Path.GetTempPath(), "p016-" + Guid.NewGuid().ToString("N"));
        internal ushort Port { get; }

        internal static string StubsBin =>
            typeof(KnxConsoleFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "P016.StubsBin").Value;

        internal static string ConnectionString(string database) =>
            "Host=127.0.0.1;Port=55432;Database=" + database + ";Username=knxconsole150;Password=knxconsole150";

        public KnxConsoleFixture()
        {
            Directory.CreateDirectory(Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
            Environment.SetEnvironmentVariable("PATH", StubsBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            string interfaces = Path.Combine(Home, "interfaces.txt");
            File.WriteAllLines(interfaces, new[]
            {
                "tunnel;Test IP interface;127.0.0.1;3671;00-24-6D-01-02-03;1.1.250",
                "usb;Test USB interface;usb-0001;/dev/knx-usb-0001"
            });
            Environment.SetEnvironmentVariable("KNX_FALCON_INTERFACES", interfaces);

            using (var connection = new NpgsqlConnection(ConnectionString("postgres")))
            {
                connection.Open();
                using (var drop = new NpgsqlCommand("DROP DATABASE IF EXISTS " + DbName + " WITH (FORCE)", connection))
                {
                    drop.ExecuteNonQuery();
                }
            }

            Port = FreePort();
            KnxConsole150.Properties.Settings.Default["DbConnectionString"] = ConnectionString(DbName);
            KnxConsole150.Properties.Settings.Default.Port = Port;
            KnxConsole150.Properties.Settings.Default.SslPort = 0;
            KnxConsole150.Properties.Settings.Default.KeyRingFolderPath = Home;
            Assert.True(KnxConsole150.Program.startService());
        }

        internal static ushort FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal async Task<TestClient> Connect(string name, string password)
        {
            var client = new TestClient();
            await client.Socket.ConnectAsync(new Uri("ws://127.0.0.1:" + Port + "/"), CancellationToken.None);
            await client.Send(new MessageFactory().createConnect(name, password));
            return client;
        }

        public void Dispose()
        {
            KnxConsole150.Program.stopService();
        }
    }

    [CollectionDefinition("P016")]
    public class KnxConsoleCollection : ICollectionFixture<KnxConsoleFixture>
    {
    }

    /// <summary>
    /// A websocket client speaking 015's wire format.
    /// </summary>
    internal sealed class TestClient : IDisposable
    {
        internal readonly ClientWebSocket Socket = new ClientWebSocket();

        internal async Task<Message> Send(Message message)
        {
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message));
            await Socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None);
            return message;
        }

        internal Task<Message> Send(string messageType, Payload payload)
        {
            return Send(new MessageFactory().createMessage(messageType, payload));
        }

        /// <summary>
        /// Next message of the type (others are skipped); null when the socket closes first.
        /// </summary>
        internal async Task<JObject> Receive(string messageType, Func<JObject, bool> match = null, int seconds = 10)
        {
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(seconds)))
            {
                while (true)
                {
                    var buffer = new byte[65536];
                    using (var stream = new MemoryStream())
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await Socket.ReceiveAsync(new ArraySegment<byte>(buffer), cts.Token);
                            stream.Write(buffer, 0, result.Count);
                        }
                        while (!result.EndOfMessage);
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            return null;
                        }
                        JObject json = JObject.Parse(Encoding.UTF8.GetString(stream.ToArray()));
                        if ((string)json["MessageType"] == messageType && (match == null || match(json)))
                        {
                            return json;
                        }
                    }
                }
            }
        }

        internal async Task<JObject> Request(string requestType, Payload payload, string responseType)
        {
            Message sent = await Send(requestType, payload);
            return await Receive(responseType, j => (Guid)j["MessageID"] == sent.MessageID);
        }

        public void Dispose()
        {
            if (Socket.State == WebSocketState.Open)
            {
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
                {
                    try
                    {
                        Socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "done", cts.Token).Wait();
                    }
                    catch (AggregateException)
                    {
                    }
                }
            }
            Socket.Dispose();
        }
    }
}
