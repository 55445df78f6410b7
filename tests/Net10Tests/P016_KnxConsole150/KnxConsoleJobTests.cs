using Knx150ClientApi;
using Knx150ClientApi.FalconModels;
using Knx150ClientApi.Models;
using Knx150ClientApi.Payloads;
using Knx150ClientApi.Payloads.DatabaseOperations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using Xunit;

namespace Tests.P016
{
    /// <summary>
    /// Every websocket job of the gateway, sent by a websocket client to the running ClientHandler.
    /// </summary>
    [Collection("P016")]
    public class KnxConsoleJobTests
    {
        private readonly KnxConsoleFixture fixture;
        private static int nextBusPort = 3700;

        public KnxConsoleJobTests(KnxConsoleFixture fixture)
        {
            this.fixture = fixture;
        }

        private async Task<TestClient> Admin()
        {
            TestClient client = await fixture.Connect(KnxConsoleFixture.DefaultClient, KnxConsoleFixture.DefaultPassword);
            Assert.NotNull(await client.Receive(MessageTypes.ConnectResponse));
            return client;
        }

        private static async Task<List<JObject>> Routers(TestClient client, params Guid[] ids)
        {
            JObject response = await client.Request(MessageTypes.GetRoutersRequest,
                new GetRoutersRequestPayload { GetAll = ids.Length == 0, IDs = ids.Select(i => i.ToString()).ToList() }, MessageTypes.GetRoutersResponse);
            return response["Payload"]["Routers"].Cast<JObject>().ToList();
        }

        /// <summary>
        /// Creates a tunnelling router on its own in-memory bus line and waits until it is stored.
        /// </summary>
        private static async Task<Guid> CreateRouter(TestClient client, string name)
        {
            Guid id = Guid.NewGuid();
            await client.Send(MessageTypes.CreateRouter, new CreateRouterPayload
            {
                Router = new KnxInterface
                {
                    ID = id,
                    Name = name,
                    HardwareID = id.ToString("N").Substring(0, 12).ToUpperInvariant(),
                    InterfaceType = InterfaceType.Tunnel,
                    IPAddress = "127.0.0.1",
                    IPPort = (short)System.Threading.Interlocked.Increment(ref nextBusPort),
                    UseNat = false,
                    IndividualAddress = "1.1.10"
                }
            });
            for (int i = 0; i < 100 && (await Routers(client, id)).Count == 0; i++)
            {
                await Task.Delay(50);
            }
            return id;
        }

        private static async Task<bool> ConnectRouter(TestClient client, Guid id)
        {
            JObject response = await client.Request(MessageTypes.ConnectRouterRequest, new ConnectRouterRequestPayload { ID = id }, MessageTypes.ConnectRouterResponse);
            return (bool)response["Payload"]["Success"];
        }

        private static Task Subscribe(TestClient client, Guid id)
        {
            return client.Send(new Knx150ClientApi.Helper.MessageFactory().createSubscribe(new List<KnxInterface> { new KnxInterface { ID = id } }));
        }

        private static Task SendToRouter(TestClient client, Guid id, KNXMessageType type, RouterValueType valueType, string groupAddress, params byte[] value)
        {
            var message = new ToRouterMessageModel { KNXMessageType = type, ValueType = valueType, GroupAdress = groupAddress, Value = value, Priority = Priority.Low };
            return client.Send(new Knx150ClientApi.Helper.MessageFactory().createSendToRouter(JObject.FromObject(message), new List<KnxInterface> { new KnxInterface { ID = id } }));
        }

        private static Task<JObject> Telegram(TestClient client, Guid router, Func<JObject, bool> match)
        {
            return client.Receive(MessageTypes.ReceiveFromRouter, j => (Guid)j["Payload"]["Router"]["ID"] == router && match((JObject)j["Payload"]["Message"]));
        }

        [Fact]
        public async Task Connect_AnswersRoutersForRightPassword_ClosesForWrongPasswordOrUnknownName()
        {
            using (TestClient good = await fixture.Connect(KnxConsoleFixture.DefaultClient, KnxConsoleFixture.DefaultPassword))
            {
                JObject response = await good.Receive(MessageTypes.ConnectResponse);
                Assert.NotNull(response);
                Assert.Equal(JTokenType.Array, response["Payload"]["Routers"].Type);
            }
            using (TestClient wrong = await fixture.Connect(KnxConsoleFixture.DefaultClient, "wrong"))
            {
                Assert.Null(await wrong.Receive(MessageTypes.ConnectResponse));
                Assert.Equal(WebSocketCloseStatus.InvalidPayloadData, wrong.Socket.CloseStatus);
            }
            using (TestClient unknown = await fixture.Connect("nobody-" + Guid.NewGuid(), "x"))
            {
                Assert.Null(await unknown.Receive(MessageTypes.ConnectResponse));
                Assert.Equal(WebSocketCloseStatus.InternalServerError, unknown.Socket.CloseStatus);
            }
        }

        [Fact]
        public async Task RequestBeforeConnect_IsRefused()
        {
            using (var client = new TestClient())
            {
                await client.Socket.ConnectAsync(new Uri("ws://127.0.0.1:" + fixture.Port + "/"), default);
                Message early = await client.Send(MessageTypes.GetSubscriptionsRequest, new Payload());
                await client.Send(new Knx150ClientApi.Helper.MessageFactory().createConnect(KnxConsoleFixture.DefaultClient, KnxConsoleFixture.DefaultPassword));
                Assert.NotNull(await client.Receive(MessageTypes.ConnectResponse));
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.Receive(MessageTypes.GetSubscriptionsResponse, j => (Guid)j["MessageID"] == early.MessageID, 2));
            }
        }

        [Fact]
        public async Task CreateRouter_IsListedByGetRoutersAndConnectResponse()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "create-test");
                JObject router = Assert.Single(await Routers(admin, id));
                Assert.Equal("create-test", (string)router["Name"]);
                Assert.Contains("HostAddress=127.0.0.1", (string)router["ConnectionString"]);
                Assert.Contains(await Routers(admin), r => (Guid)r["ID"] == id);

                using (TestClient again = await fixture.Connect(KnxConsoleFixture.DefaultClient, KnxConsoleFixture.DefaultPassword))
                {
                    JObject response = await again.Receive(MessageTypes.ConnectResponse);
                    Assert.Contains(response["Payload"]["Routers"], r => (Guid)r["ID"] == id);
                }
            }
        }

        [Fact]
        public async Task UpdateRouter_RenamesAndRemoveRouter_Deletes()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "before");
                await admin.Send(MessageTypes.UpdateRouter, new UpdateRouterPayload { OldRouter = new KnxInterface { ID = id }, NewRouter = new KnxInterface { ID = id, Name = "after" } });
                string name = null;
                for (int i = 0; i < 100 && name != "after"; i++)
                {
                    await Task.Delay(50);
                    name = (string)(await Routers(admin, id)).Single()["Name"];
                }
                Assert.Equal("after", name);
                // The running router keeps what the update left unset.
                KnxInterface running = KnxConsole150.Queue_Management.QueueManagement.Routers.Single(r => r.ID == id);
                for (int i = 0; i < 100 && running.Name != "after"; i++)
                {
                    await Task.Delay(50);
                }
                Assert.Equal(InterfaceType.Tunnel, running.InterfaceType);

                await admin.Send(MessageTypes.RemoveRouter, new RemoveRouterPayload { Router = new KnxInterface { ID = id } });
                int count = 1;
                for (int i = 0; i < 100 && count > 0; i++)
                {
                    await Task.Delay(50);
                    count = (await Routers(admin, id)).Count;
                }
                Assert.Equal(0, count);
            }
        }

        [Fact]
        public async Task SetKeyRing_StoresTheNameOnThatRouterOnly()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "keyring-test");
                JObject before = (await Routers(admin, id)).Single();
                await admin.Send(MessageTypes.SetKeyRing, new SetKeyRingPayload { RouterID = id, KeyRingName = "office.knxkeys" });
                JObject after = before;
                for (int i = 0; i < 100 && (string)after["KeyRingName"] == null; i++)
                {
                    await Task.Delay(50);
                    after = (await Routers(admin, id)).Single();
                }

                Assert.Equal("office.knxkeys", (string)after["KeyRingName"]);
                before["KeyRingName"] = "office.knxkeys";
                Assert.True(JToken.DeepEquals(before, after), after.ToString());
                Assert.True(await ConnectRouter(admin, id));
            }
        }

        [Fact]
        public async Task ConnectRouter_AndDisconnectRouter_ChangeTheBusState()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "connect-test");
                Assert.True(await ConnectRouter(admin, id));
                Assert.True((bool)(await Routers(admin, id)).Single()["IsConnected"]);
                Assert.False(await ConnectRouter(admin, id));

                JObject response = await admin.Request(MessageTypes.DisconnectRouterRequest, new DisconnectRouterRequestPayload { ID = id }, MessageTypes.DisconnectRouterResponse);
                Assert.True((bool)response["Payload"]["Success"]);
                Assert.False((bool?)(await Routers(admin, id)).Single()["IsConnected"] ?? false);
            }
        }

        [Fact]
        public async Task SubscribeAndWrite_ComesBackFromTheBusAsReceiveFromRouter()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "write-test");
                Assert.True(await ConnectRouter(admin, id));
                await Subscribe(admin, id);
                JObject state = await Telegram(admin, id, m => (bool)m["IsConnectionState"]);
                Assert.Equal((int)BusConnectionStatus.Connected, (int)state["Payload"]["Message"]["ConnectionState"]);

                await SendToRouter(admin, id, KNXMessageType.WriteRequest, RouterValueType.Boolean, "1/2/3", 1);
                JObject telegram = await Telegram(admin, id, m => (bool)m["IsWrite"]);
                Assert.Equal("1/2/3", (string)telegram["Payload"]["Message"]["GroupAdress"]);
                Assert.Equal(new byte[] { 1 }, Convert.FromBase64String((string)telegram["Payload"]["Message"]["Value"]));
            }
        }

        [Fact]
        public async Task ReadRequest_IsAnsweredWithTheLastWrittenValue()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "read-test");
                Assert.True(await ConnectRouter(admin, id));
                await Subscribe(admin, id);
                await SendToRouter(admin, id, KNXMessageType.WriteRequest, RouterValueType.FourBit, "2/0/7", 0x1F);
                JObject written = await Telegram(admin, id, m => (bool)m["IsWrite"]);
                Assert.Equal(new byte[] { 0x0F }, Convert.FromBase64String((string)written["Payload"]["Message"]["Value"]));

                await SendToRouter(admin, id, KNXMessageType.ReadRequest, RouterValueType.FourBit, "2/0/7");
                Assert.NotNull(await Telegram(admin, id, m => (bool)m["IsRead"]));
                JObject answer = await Telegram(admin, id, m => (bool)m["IsResponse"]);
                Assert.Equal(new byte[] { 0x0F }, Convert.FromBase64String((string)answer["Payload"]["Message"]["Value"]));
            }
        }

        [Fact]
        public async Task GetSubscriptions_ListsSubscribedRouters_UntilUnsubscribe()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "subscription-test");
                await Subscribe(admin, id);
                JObject subscribed = await admin.Request(MessageTypes.GetSubscriptionsRequest, new Payload(), MessageTypes.GetSubscriptionsResponse);
                Assert.Contains(subscribed["Payload"]["Routers"], r => (Guid)r["ID"] == id);

                await admin.Send(new Knx150ClientApi.Helper.MessageFactory().createUnsubscribe(new List<KnxInterface> { new KnxInterface { ID = id } }));
                JObject unsubscribed = await admin.Request(MessageTypes.GetSubscriptionsRequest, new Payload(), MessageTypes.GetSubscriptionsResponse);
                Assert.DoesNotContain(unsubscribed["Payload"]["Routers"], r => (Guid)r["ID"] == id);
            }
        }

        [Fact]
        public async Task Discovery_ListsStoredRouters_OrSearchesTheNetworkAndUsb()
        {
            using (TestClient admin = await Admin())
            {
                Guid id = await CreateRouter(admin, "discovery-test");
                JObject stored = await admin.Request(MessageTypes.Discovery, new DiscoveryRequestPayload { SearchForRouters = false }, MessageTypes.DiscoveryResponse);
                Assert.Contains(stored["Payload"]["Routers"], r => (Guid)r["ID"] == id);

                Message search = await admin.Send(MessageTypes.Discovery, new DiscoveryRequestPayload { SearchForRouters = true });
                JObject found = await admin.Receive(MessageTypes.DiscoveryResponse, j => (Guid)j["MessageID"] == search.MessageID && (bool)j["Payload"]["LastResponse"], 30);
                var routers = found["Payload"]["Routers"];
                Assert.Contains(routers, r => (string)r["HardwareID"] == "00246D010203" && (string)r["IPAddress"] == "127.0.0.1" && (int)r["IPPort"] == 3671);
                Assert.Contains(routers, r => (string)r["UsbDeviceID"] == "usb-0001");
            }
        }

        [Fact]
        public async Task Discovery_WhenTheUsbSearchFails_StillAnswersWithTheNetworkInterfaces()
        {
            string interfaces = Environment.GetEnvironmentVariable("KNX_FALCON_INTERFACES");
            string[] known = System.IO.File.ReadAllLines(interfaces);
            // A USB entry without its device id: the USB enumeration throws on it.
            System.IO.File.WriteAllLines(interfaces, known.Append("usb;Unplugged interface"));
            try
            {
                using (TestClient admin = await Admin())
                {
                    Message search = await admin.Send(MessageTypes.Discovery, new DiscoveryRequestPayload { SearchForRouters = true });
                    JObject found = await admin.Receive(MessageTypes.DiscoveryResponse, j => (Guid)j["MessageID"] == search.MessageID && (bool)j["Payload"]["LastResponse"], 30);
                    Assert.NotNull(found);
                    Assert.Contains(found["Payload"]["Routers"], r => (string)r["HardwareID"] == "00246D010203");
                }
            }
            finally
            {
                System.IO.File.WriteAllLines(interfaces, known);
            }
        }

        [Fact]
        public async Task ChangeConfiguration_IsReportedByGetConfiguration()
        {
            using (TestClient admin = await Admin())
            {
                JObject before = await admin.Request(MessageTypes.GetConfigurationRequest, new Payload(), MessageTypes.GetConfigurationResponse);
                Assert.Equal(fixture.Port, (int)before["Payload"]["Port"]);

                int limit = (int)before["Payload"]["ArchiveLimit"] + 7;
                await admin.Send(MessageTypes.ChangeConfiguration, new ChangeConfigurationPayload { Port = fixture.Port, SSLPort = 0, ArchiveLimit = limit, AutoStart = false });
                int reported = 0;
                for (int i = 0; i < 100 && reported != limit; i++)
                {
                    await Task.Delay(50);
                    JObject after = await admin.Request(MessageTypes.GetConfigurationRequest, new Payload(), MessageTypes.GetConfigurationResponse);
                    reported = (int)after["Payload"]["ArchiveLimit"];
                }
                Assert.Equal(limit, reported);
            }
        }

        /// <summary>
        /// An archive limit of 0 MB prunes every log row that the table statistics count, the oldest
        /// first, at the next hourly scan.
        /// </summary>
        [Fact]
        public async Task ArchiveLimit_PrunesTheOldestLogsAtTheNextScan()
        {
            using (TestClient admin = await Admin())
            {
                int limit = (int)(await admin.Request(MessageTypes.GetConfigurationRequest, new Payload(), MessageTypes.GetConfigurationResponse))["Payload"]["ArchiveLimit"];
                await admin.Send(MessageTypes.ChangeConfiguration, new ChangeConfigurationPayload { Port = fixture.Port, SSLPort = 0, ArchiveLimit = 0, AutoStart = false });
                for (int i = 0; i < 100 && KnxConsole150.Queue_Management.QueueManagement.archiveLimit != 0; i++)
                {
                    await Task.Delay(50);
                }
                try
                {
                    using (var connection = new Npgsql.NpgsqlConnection(KnxConsoleFixture.ConnectionString(KnxConsoleFixture.DbName)))
                    {
                        connection.Open();
                        DateTime newest = (DateTime)new Npgsql.NpgsqlCommand("SELECT max(\"Time\") FROM \"Logs\"", connection).ExecuteScalar();
                        new Npgsql.NpgsqlCommand("ANALYZE \"Logs\"", connection).ExecuteNonQuery();
                        var older = new Npgsql.NpgsqlCommand("SELECT count(*) FROM \"Logs\" WHERE \"Time\" <= @newest", connection);
                        older.Parameters.AddWithValue("newest", newest);
                        long before = (long)older.ExecuteScalar();

                        // The scan is due: it runs before the next error is logged.
                        typeof(KnxConsole150.Queue_Management.QueueManagement).GetField("previousScanTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, DateTime.MinValue);
                        KnxConsole150.Queue_Management.QueueManagement.AddExceptionMessageToDB("archive scan");

                        Assert.True(before > 1);
                        // At most one row is left by the rounding of the size estimate.
                        Assert.InRange((long)older.ExecuteScalar(), 0, 1);
                    }
                }
                finally
                {
                    await admin.Send(MessageTypes.ChangeConfiguration, new ChangeConfigurationPayload { Port = fixture.Port, SSLPort = 0, ArchiveLimit = limit, AutoStart = false });
                }
            }
        }

        [Fact]
        public async Task Clients_AreCreatedUpdatedAndRemoved()
        {
            string name = "client-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (TestClient admin = await Admin())
            {
                await admin.Send(MessageTypes.CreateClient, new CreateClientPayload { Name = name, Password = "first", EmptyQueuesOnLogin = false });
                Assert.True(await Listed(admin, name));
                using (TestClient created = await fixture.Connect(name, "first"))
                {
                    Assert.NotNull(await created.Receive(MessageTypes.ConnectResponse));
                }

                await admin.Send(MessageTypes.UpdateClient, new UpdateClientPayload { OldName = name, NewPassword = "second", EmptyQueuesOnLogin = true });
                await admin.Request(MessageTypes.GetClientsRequest, new GetClientsRequestPayload { GetAll = true }, MessageTypes.GetClientsResponse);
                using (TestClient old = await fixture.Connect(name, "first"))
                {
                    Assert.Null(await old.Receive(MessageTypes.ConnectResponse));
                }
                using (TestClient updated = await fixture.Connect(name, "second"))
                {
                    Assert.NotNull(await updated.Receive(MessageTypes.ConnectResponse));
                }

                await admin.Send(MessageTypes.RemoveClient, new RemoveClientPayload { Name = name });
                Assert.False(await Listed(admin, name));
            }
        }

        private static async Task<bool> Listed(TestClient admin, string name)
        {
            JObject response = await admin.Request(MessageTypes.GetClientsRequest, new GetClientsRequestPayload { GetAll = false, Names = new List<string> { name } }, MessageTypes.GetClientsResponse);
            return response["Payload"]["Names"].Any(n => (string)n == name);
        }

        [Fact]
        public async Task GetLogs_FindsLoggedMessagesBySearchText()
        {
            using (TestClient admin = await Admin())
            {
                Message marker = await admin.Send(MessageTypes.GetSubscriptionsRequest, new Payload());
                await admin.Receive(MessageTypes.GetSubscriptionsResponse, j => (Guid)j["MessageID"] == marker.MessageID);
                JObject response = null;
                for (int i = 0; i < 100 && (response == null || (int)response["Payload"]["FilteredLogs"] == 0); i++)
                {
                    await Task.Delay(50);
                    response = await admin.Request(MessageTypes.GetLogsRequest, new GetLogsRequestPayload { Start = 0, Count = 10, Search = marker.MessageID.ToString() }, MessageTypes.GetLogsResponse);
                }
                Assert.Equal(1, (int)response["Payload"]["FilteredLogs"]);
                JToken log = Assert.Single(response["Payload"]["Logs"]);
                Assert.Equal(MessageTypes.GetSubscriptionsRequest, (string)log["MessageType"]);
                Assert.True((int)response["Payload"]["AvailableLogs"] >= 1);
            }
        }
    }
}
