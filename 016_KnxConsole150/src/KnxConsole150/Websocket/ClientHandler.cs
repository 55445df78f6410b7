/*
 * Runs the WebSocket front end of the console: it accepts JSON messages from clients, routes each
 * one by its message type to a handler, and sends replies back on the same socket. A client must
 * first send a Connect message with valid credentials, which makes the manager map its name to the
 * socket. Every other message is refused until that mapping exists. Router traffic for a client is
 * put in that client's receive queue in QueueManagement, and a background loop moves those queues
 * onto the matching sockets. A second loop sends a keep-alive status to every socket once a
 * minute. Both loops, and the code that fills the queues, share one lock object; both loops start
 * in startServer and stop when stopServer cancels their token.
 */
using KnxConsole150.Falcon_Handler;
using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using static KnxConsole150.Queue_Management.QueueMessages;
using KnxConsole150.Websocket;
using KnxConsole150.Websocket.Events;
using Knx150ClientApi;
using Knx150ClientApi.FalconModels;
using Knx150ClientApi.Helper;
using Knx150ClientApi.Models;
using Knx150ClientApi.Payloads;
using Knx150ClientApi.Payloads.DatabaseOperations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace KnxConsole150.Websocket
{
    /// <summary>
    /// Connects the WebSocket server's events to the message handlers and owns the two background
    /// loops that push queued router messages and keep-alives to connected clients.
    /// </summary>
    class ClientHandler
    {
        /// <summary>
        /// Replaced by a new instance when changeConfiguration changes a port, so code must always
        /// read the field and never keep a copy of it.
        /// </summary>
        private WebSocketServer _wsServer = null;
        /// <summary>
        /// Maps client names to sockets; GetName returns null for a socket that has not completed
        /// Connect, which the dispatcher uses to reject messages.
        /// </summary>
        private WebSocketManager _wsManager;
        /// <summary>
        /// Null until startServer runs; its token is shared by both background loops and is
        /// cancelled only in stopServer.
        /// </summary>
        private CancellationTokenSource _cts = null;
        /// <summary>
        /// Shared by addMessageToClientQueue, TaskTxQ and TaskKeepAlive, so enqueuing, draining the
        /// queues and sending keep-alives never overlap.
        /// </summary>
        private object listLock = null;

        /// <summary>
        /// Only builds the server and subscribes to its events; nothing listens and no loop runs
        /// until startServer is called.
        /// </summary>
        internal ClientHandler(ushort httpPort, ushort httpsPort)
        {
            //ctor
            listLock = new object();
            //initialize ws server and ws manager
            _wsServer = new WebSocketServer(httpPort, httpsPort);
            _wsManager = new WebSocketManager();

            //initialize the ws server event handlers
            _wsServer.MessageReceived += _wsServer_MessageReceived;
            // The Closed handler removes the socket's name mapping, so a client that reconnects
            // can pass the name-uniqueness check in Connect again.
            _wsServer.Closed += _wsServer_Closed;
        }

        /// <summary>
        /// Returns the server's start result, but the two loops are started whether or not the
        /// start succeeded.
        /// </summary>
        internal bool startServer()
        {
            // Blocks the caller until the server's asynchronous start has finished.
            var result = _wsServer.start(true).Result;

            // A fresh token source is made on every start, so a stop followed by another start
            // runs new loops on a new token.
            _cts = new CancellationTokenSource();
            Task.Run(() => TaskTxQ(_cts.Token));
            Task.Run(() => TaskKeepAlive(_cts.Token));
            return result;
        }

        /// <summary>
        /// Stops listening first, then closes every open socket with the exit reason and waits for
        /// that, and only then cancels the background loops.
        /// </summary>
        internal void stopServer()
        {
            _wsServer.stop();
            _wsManager.RemoveAndCloseAllSockets(CloseReasons.EXIT_REASON).Wait();
            // The check covers a stop that happens before startServer has ever created the token
            // source.
            if (_cts != null)
            {
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Each incoming text frame is parsed, logged to the database and sent to one handler by
        /// its message type; a type that matches no branch is logged and then ignored.
        /// </summary>
        private void _wsServer_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                Task.WaitAll(Task.Run(() =>
                {
                }));
                string name = _wsManager.GetName(e.WebSocket);
                // Parsing with JToken and then again with JObject makes any top-level JSON that is
                // not an object throw, and the catch below handles that.
                JObject json = JObject.Parse(JToken.Parse(e.Message).ToString());
                // A message with no message ID gets a null token here, calling ToObject on it
                // throws, and the message is only logged as an exception.
                Guid msgID = json[Keys.MESSAGEID].ToObject<Guid>();
                // Every parsed message is recorded before the connection check, so rejected
                // messages from sockets with no name are stored too, with a null name.
                AddClientMessageToDB(json, _wsManager.GetName(e.WebSocket));

                ConsoleWrapper.WriteDebug("(" + (name ?? "unknown") + ") Message received: " + Utility.removePassword(json).ToString());
                string messageType = json[Keys.MESSAGETYPE].Value<string>();
                // A null name means the socket never completed Connect; only Connect may pass
                // without one.
                if (messageType != MessageTypes.Connect && name == null)
                {
                    ConsoleWrapper.WriteWarning("A client sent a message of type " + messageType + " without being connected. Message refused!");
                    return;
                }
                if (messageType == MessageTypes.Connect)
                {
                    // Connect registers the socket itself, so it is the one handler that gets the
                    // socket but not the name.
                    Connect(json, e.WebSocket);
                }
                else if (messageType == MessageTypes.Subscribe)
                {
                    Subscribe(json, _wsManager.GetName(e.WebSocket), e.WebSocket);
                }
                else if (messageType == MessageTypes.Unsubscribe)
                {
                    Unsubscribe(json, _wsManager.GetName(e.WebSocket));
                }
                else if (messageType == MessageTypes.SendToRouter)
                {
                    SendToRouter(json, _wsManager.GetName(e.WebSocket));
                }
                else if (messageType == MessageTypes.Discovery)
                {
                    Discovery(e.WebSocket, json);
                }
                else if (messageType == MessageTypes.GetSubscriptionsRequest)
                {
                    getSubscriptions(e.WebSocket, _wsManager.GetName(e.WebSocket), msgID);
                }
                else if (messageType == MessageTypes.ChangeConfiguration)
                {
                    changeConfiguration(json, _wsManager.GetName(e.WebSocket));
                }
                else if (messageType == MessageTypes.GetConfigurationRequest)
                {
                    getConfiguration(e.WebSocket, msgID);
                }
                else if (messageType == MessageTypes.ConnectRouterRequest)
                {
                    connectRouter(e.WebSocket, json);
                }
                else if (messageType == MessageTypes.DisconnectRouterRequest)
                {
                    disconnectRouter(e.WebSocket, json);
                }
                else if (messageType == MessageTypes.SetKeyRing)
                {
                    setKeyRing(e.WebSocket, json);
                }
                else if (messageType == MessageTypes.CreateClient ||
                    messageType == MessageTypes.UpdateClient ||
                    messageType == MessageTypes.RemoveClient ||
                    messageType == MessageTypes.CreateRouter ||
                    messageType == MessageTypes.UpdateRouter ||
                    messageType == MessageTypes.RemoveRouter ||
                    messageType == MessageTypes.GetClientsRequest ||
                    messageType == MessageTypes.GetRoutersRequest ||
                    messageType == MessageTypes.GetSubscriptionsRequest ||
                    messageType == MessageTypes.GetLogsRequest)
                {
                    // These database request types go to a fresh DatabaseOperationHandler, which
                    // receives the socket so it can reply itself.
                    handleDatabaseOperations(e.WebSocket, json);
                }
            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Failed to parse message! Exception: " + exceptionJson.ToString());
            }
        }

        /// <summary>
        /// Stores the message through QueueManagement unless it is a GetLogsRequest; other types
        /// are first passed through Utility.removePassword.
        /// </summary>
        private void AddClientMessageToDB(JObject msg, string name)
        {
            try
            {
                Guid msgId = msg[Keys.MESSAGEID].ToObject<Guid>();
                string msgType = msg[Keys.MESSAGETYPE].ToString();
                if (msgType != MessageTypes.GetLogsRequest)
                {
                    QueueManagement.AddMessageToDB((Utility.removePassword(msg)).ToString(), msgType, msgId, name, String.Empty);
                }
            }
            catch (Exception exception)
            {
                JObject exceptionJson = Logging.getJsonForException(exception);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Failed to parse message! Exception: " + exceptionJson.ToString());
            }
        }


        /// <summary>
        /// Authenticates the client's name and password, registers the socket under that name, and
        /// answers with a ConnectResponse listing the routers from the database. If the check fails
        /// or the name is in use, the socket is closed instead.
        /// </summary>
        private void Connect(JToken json, WebSocket webSocket)
        {
            ConnectPayload payload;
            try
            {
                payload = json[Keys.PAYLOAD].ToObject<ConnectPayload>();
                if (QueueManagement.AuthenticateClient(payload.Name, payload.Password))
                {
                    // AddSocket returning false means the name is already mapped to another
                    // socket; the second connection is closed and the first one keeps the name.
                    if (_wsManager.AddSocket(webSocket, payload.Name) == true)
                    {

                        // The response reuses the request's message ID so the client can match it
                        // to its Connect.
                        Message connectResponse = new Message()
                        {
                            MessageID = json[Keys.MESSAGEID].ToObject<Guid>(),
                            MessageType = MessageTypes.ConnectResponse,
                            Payload = new ConnectResponsePayload()
                        };
                        (connectResponse.Payload as ConnectResponsePayload).Routers = QueueManagement.GetRoutersFromDB();
                        string jsonString = JsonConvert.SerializeObject(connectResponse);
                        // The send is not awaited, so this method returns before the response is
                        // written.
                        webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(jsonString)), WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    else
                    {
                        webSocket?.CloseAsync(WebSocketCloseStatus.InvalidPayloadData, "Name not unique! This connection is already established on a different socket", CancellationToken.None);
                    }
                }
                else
                {
                    ConsoleWrapper.WriteWarning("A client tried to connect. Connection refused! Invalid credentials");
                    webSocket?.CloseAsync(WebSocketCloseStatus.InvalidPayloadData, "Invalid name or password!", CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Failed to parse connection payload! Exception: " + exceptionJson.ToString());
                // Any failure while handling the payload, such as a missing or malformed payload,
                // closes the socket with InternalServerError and the exception message as the
                // reason.
                webSocket?.CloseAsync(WebSocketCloseStatus.InternalServerError, ex.Message, CancellationToken.None);
            }
        }

        /// <summary>
        /// Subscribes the named client to the routers listed in the payload. On success it queues
        /// one connection status message per router, and TaskTxQ later delivers these as
        /// ReceiveFromRouter messages.
        /// </summary>
        private void Subscribe(JToken json, string name, WebSocket socket)
        {
            try
            {
                SubscribePayload payload = json[Keys.PAYLOAD].ToObject<SubscribePayload>();
                // Only the router IDs are passed on; the other fields of each router in the
                // payload are ignored.
                List<Guid> lstRouters = new List<Guid>();
                foreach (var router in payload.Routers)
                {
                    lstRouters.Add(router.ID);
                }
                // A false result from SubscribeToRouters is only logged, and the client gets no
                // reply.
                if (!QueueManagement.SubscribeToRouters(name, lstRouters))
                {
                    QueueManagement.AddExceptionMessageToDB("A client sent a invalid subscribe request! No routers to subscribe to were specified!.");
                    ConsoleWrapper.WriteWarning("Router {0} tried to subscribe to an unknown router!", name);
                }
                else
                {
                    foreach (var router in lstRouters)
                    {
                        // Each status message gets a new ID because it answers no client message;
                        // its content is whatever FalconHandler.CheckConnection returns for that
                        // router.
                        RouterSendMessage routerSendMessage = new RouterSendMessage()
                        {
                            RouterID = router,
                            MessageID = Guid.NewGuid(),
                            Message = FalconHandler.CheckConnection(router)
                        };
                        addMessageToClientQueue(name, routerSendMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString());
                ConsoleWrapper.WriteException("Exception thrown: " + ex.Message, name);
            }
        }

        /// <summary>
        /// Removes the client's subscriptions for the listed router IDs; as with Subscribe, a false
        /// result is only logged and nothing is sent back.
        /// </summary>
        private void Unsubscribe(JToken json, string name)
        {
            try
            {
                UnsubscribePayload payload = json[Keys.PAYLOAD].ToObject<UnsubscribePayload>();
                List<Guid> unsubRouters = new List<Guid>();
                foreach (var router in payload.Routers)
                {
                    unsubRouters.Add(router.ID);
                }
                if (!QueueManagement.UnsubscribeToRouters(name, unsubRouters))
                {
                    QueueManagement.AddExceptionMessageToDB("A client sent a invalid unsubscribe request! No subscription or connected router to unsubscribe to!");
                    ConsoleWrapper.WriteWarning("Router tried to unsubscribe from an unknown router or from an unknown subscription!");
                }
            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Exception thrown: " + exceptionJson.ToString());
            }
        }

        /// <summary>
        /// Wraps the client's message for one or more routers into a ClientQueueMessage and puts it
        /// on that client's transmit queue; this method does not send anything to a router itself.
        /// </summary>
        private void SendToRouter(JToken json, string name)
        {
            try
            {
                // The dispatcher already rejects messages with a null name, so this check only
                // matters if the method is called from elsewhere.
                if (name != null)
                {
                    SendToRouterPayload payload = json[Keys.PAYLOAD].ToObject<SendToRouterPayload>();
                    List<Guid> publishRouters = new List<Guid>();
                    foreach (var router in payload.Routers)
                    {
                        publishRouters.Add(router.ID);
                    }
                    ClientQueueMessage queueMessage = new ClientQueueMessage()
                    {
                        MessageID = json[Keys.MESSAGEID].ToObject<Guid>(),
                        RouterIDs = publishRouters,
                        Message = payload.Message.ToObject<ToRouterMessageModel>()
                    };
                    // The queue is looked up by the client's name, so it must already exist for a
                    // connected client; a failed lookup ends in the catch below.
                    QueueManagement.ClientTXQs[name].Enqueue(queueMessage);
                }
            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Exception thrown: " + exceptionJson.ToString());
            }
        }

        /// <summary>
        /// Logs the disconnect and removes the name mapping for the closed socket; async void means
        /// a failure in RemoveSocket is not seen by the server that raised the event.
        /// </summary>
        private async void _wsServer_Closed(object sender, ClosedEventArgs e)
        {
            string name = _wsManager.GetName(e.ClosedWebSocket);
            ConsoleWrapper.WriteInformation("A client (named '" + name + "') is disconnected...\nReason: " + e.ClosedWebSocket.CloseStatusDescription + "\nState: " + e.ClosedWebSocket.State.ToString() + "\n", ConsoleColor.White);
            await _wsManager.RemoveSocket(name);
        }

        /// <summary>
        /// Resolves the socket to its registered name and hands it to the name-based overload; a
        /// socket with no name leaves the list empty, so nothing is sent.
        /// </summary>
        internal async Task sendMessageToClients(WebSocket ws, string msg)
        {
            if (ws == null)
            {
                throw new ArgumentException("Socket is NULL!");
            }

            List<string> names = new List<string>();
            string name = _wsManager.GetName(ws);
            if (name != null)
            {
                names.Add(name);
            }
            await sendMessageToClients(names, msg);
        }

        /// <summary>
        /// Collects the names of the non-null clients and forwards them; a null list throws, while
        /// null entries in the list are skipped.
        /// </summary>
        internal async Task sendMessageToClients(List<Knx150ClientApi.Client> clientList, string msg)
        {
            if (clientList == null)
            {
                throw new ArgumentException("Client list is NULL!");
            }

            List<string> names = new List<string>();
            foreach (var client in clientList)
            {
                if (client != null)
                {
                    names.Add(client.Name);
                }
            }
            await sendMessageToClients(names, msg);
        }

        /// <summary>
        /// Sends the same text to each named client in turn, awaiting each send. Names with no
        /// socket, and sockets that are not open, are skipped without a warning.
        /// </summary>
        internal async Task sendMessageToClients(List<string> names, string msg)
        {
            if (names == null)
            {
                throw new ArgumentException("Client list is NULL!");
            }
            // Checked before the loop, so an empty message throws to the caller and is not logged
            // like a send failure.
            if (String.IsNullOrEmpty(msg))
            {
                throw new ArgumentException("MSG IS EMPTY!");
            }


            // The catch is outside the loop, so an exception from one socket ends the loop and the
            // remaining names in the list get nothing.
            try
            {
                for (int i = 0; i < names.Count; i++)
                {
                    WebSocket socket = _wsManager.GetSocketByName(names[i]);
                    if (socket != null)
                    {
                        if (socket.State == WebSocketState.Open)
                        {
                            UTF8Encoding enc = new UTF8Encoding();
                            await socket.SendAsync(new ArraySegment<byte>(enc.GetBytes(msg)), WebSocketMessageType.Text, true, CancellationToken.None);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                JObject exceptionJson = Logging.getJsonForException(exception);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Exception thrown: " + exceptionJson.ToString());
            }
        }

        /// <summary>
        /// Puts a router message in the named client's receive queue under the shared lock. If the
        /// message is non-null but the queue is missing, both warnings are written. If the queue is
        /// missing and the message is null, only the second warning is written. A null message for
        /// an existing queue is dropped without a warning.
        /// </summary>
        private void addMessageToClientQueue(string name, RouterSendMessage msg)
        {
            bool queueExists = QueueManagement.ClientRXQs.ContainsKey(name);
            if (queueExists && msg != null)
            {
                lock (listLock)
                {
                    QueueManagement.ClientRXQs[name].Enqueue(msg);
                }
            }
            else
            {
                if (msg != null)
                {
                    string warning = "Message could not be added to the client queue!";
                    ConsoleWrapper.WriteWarning(warning);
                    QueueManagement.AddExceptionMessageToDB(warning);
                }
                if (!queueExists)
                {
                    string warning = "Client queue does not exist!";
                    ConsoleWrapper.WriteWarning(warning);
                    QueueManagement.AddExceptionMessageToDB(warning);
                }
            }
        }

        /// <summary>
        /// Each round sends a keep-alive to every registered socket, one at a time under the shared
        /// lock, then waits 60 seconds. Cancellation is checked only between rounds, so the loop
        /// can take up to a minute to end after stopServer.
        /// </summary>
        private async Task TaskKeepAlive(CancellationToken token)
        {
            while (token.IsCancellationRequested != true)
            {
                // GetAll returns the manager's name-to-socket map; only the sockets are used here.
                IEnumerable<WebSocket> listOfWebSockets = _wsManager.GetAll().Values;
                foreach (WebSocket ws in listOfWebSockets)
                {
                    lock (listLock)
                    {
                        // The send is waited on inside the lock, so a slow socket also holds up
                        // TaskTxQ and every enqueue until the send finishes.
                        SendKeepAlive(ws).Wait();
                    }
                }
                await Task.Delay(60000);
            }
        }

        /// <summary>
        /// Sends a status payload with the text Keep alive, wrapped in a DiscoveryResponse message
        /// with a new ID; any failure, including a null socket, becomes a console warning and is
        /// not stored in the database.
        /// </summary>
        private static async Task SendKeepAlive(WebSocket ws)
        {
            try
            {
                if (ws == null)
                {
                    throw new ArgumentException("WebSocket is NULL!");
                }
                string statusString = JsonConvert.SerializeObject(new Message()
                {
                    MessageType = MessageTypes.DiscoveryResponse,
                    MessageID = Guid.NewGuid(),
                    Payload = new GatewayStatusPayload()
                    {
                        Type = StatusType.Status,
                        StatusMessage = "Keep alive"
                    }
                });
                await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(statusString)), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception exception)
            {
                ConsoleWrapper.WriteWarning("Failed to send keep alive message: " + exception.Message);
            }
        }

        /// <summary>
        /// Drops at most one message per call, and only the oldest one at the head of the queue.
        /// With a threshold of 30 seconds, a message whose Time is T is removed on the first pass
        /// after T plus 30 seconds, and the next message is checked on the next pass.
        /// </summary>
        private void discardExpiredMessage(ConcurrentQueue<RouterSendMessage> queue, int threshholdSec)
        {
            if (queue.TryPeek(out var result))
            {
                if (DateTime.UtcNow > result.Time.AddSeconds(threshholdSec))
                {
                    queue.TryDequeue(out _);
                }
            }
        }

        /// <summary>
        /// Every pass, about every 10 milliseconds, takes a snapshot of all client receive queues
        /// under the shared lock and sends at most one message from each non-empty queue to its
        /// client, as a ReceiveFromRouter message. Clients with no registered socket keep their
        /// messages until they expire.
        /// </summary>
        private async Task TaskTxQ(CancellationToken token)
        {
            while (token.IsCancellationRequested != true)
            {
                lock (listLock)
                {
                    // Copying the queue map to a list means clients added or removed by other
                    // threads during the pass do not disturb the loop; the names and queues lists
                    // stay aligned by index.
                    var clientSnapshot = QueueManagement.ClientRXQs.ToList();
                    var clientRxQueues = clientSnapshot.Select(kv => kv.Value).ToList();
                    var clientNames = clientSnapshot.Select(kv => kv.Key).ToList();
                    for (int i = 0; i < clientRxQueues.Count; i++)
                    {
                        // While QueueManagement reports that its queue threads are not running,
                        // nothing is sent or discarded, so messages stay in the queues.
                        if (clientRxQueues[i].Count != 0 && QueueManagement.QueueThreadsRunning)
                        {
                            var clientToSendTo = _wsManager.GetSocketByName(clientNames[i]);
                            if (clientToSendTo != null)
                            {
                                try
                                {
                                    // The message is removed from the queue before the send, so if
                                    // serializing or sending fails the message is lost and only
                                    // the exception is logged.
                                    clientRxQueues[i].TryDequeue(out RouterSendMessage message);
                                    Message routerMessage = new Message()
                                    {
                                        MessageID = message.MessageID,
                                        MessageType = MessageTypes.ReceiveFromRouter,
                                        Payload = new ReceiveFromRouterPayload()
                                    };
                                    (routerMessage.Payload as ReceiveFromRouterPayload).Router = new KnxInterface()
                                    {
                                        ID = message.RouterID
                                    };
                                    (routerMessage.Payload as ReceiveFromRouterPayload).Time = message.Time;
                                    (routerMessage.Payload as ReceiveFromRouterPayload).Message = message.Message;
                                    string jsonString = JsonConvert.SerializeObject(routerMessage);
                                    // The send is waited on while the lock is held, so each
                                    // client's messages go out in queue order, one at a time.
                                    clientToSendTo.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(jsonString)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                                }
                                catch (Exception exception)
                                {
                                    JObject exceptionJson = Logging.getJsonForException(exception);
                                    QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                                    ConsoleWrapper.WriteException("Exception thrown: " + exceptionJson.ToString());
                                }
                            }
                            else
                            {
                                //If the client is not connected, messages older than the buffer time are deleted from the queue.
                                if (Properties.Settings.Default.TelegramBufferTime > 0)
                                {
                                    discardExpiredMessage(clientRxQueues[i], Properties.Settings.Default.TelegramBufferTime);
                                }
                            }
                        }
                    }
                }
                // Thread.Sleep blocks the worker thread for the pause between passes, and the
                // token is checked only after it.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Answers a discovery request on the requesting socket. It either searches for routers,
        /// streaming partial results and then a final result, or sends the routers stored in the
        /// database in one final message. Nothing is sent if the socket is closed or the payload is
        /// null.
        /// </summary>
        private void Discovery(WebSocket websocket, JToken json)
        {
            if (websocket != null && websocket.State == WebSocketState.Open)
            {
                try
                {
                    Guid msgID = json[Keys.MESSAGEID].ToObject<Guid>();
                    // The local function checks again that the socket is open before each partial
                    // send, because the search callback can run after the client has gone.
                    async Task sendResponse(DiscoveryResponsePayload discoveryResponse)
                    {
                        if (websocket != null && websocket.State == WebSocketState.Open)
                        {
                            Message response = new Message()
                            {
                                MessageType = MessageTypes.DiscoveryResponse,
                                MessageID = msgID,
                                Payload = discoveryResponse
                            };
                            string responseString = JsonConvert.SerializeObject(response);
                            try
                            {
                                ConsoleWrapper.WriteDebug("Tx to client: " + responseString);
                                await websocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(responseString)), WebSocketMessageType.Text, true, CancellationToken.None);
                            }
                            catch (Exception exception)
                            {
                                JObject exceptionJson = Logging.getJsonForException(exception);
                                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                                ConsoleWrapper.WriteException("(" + _wsManager.GetName(websocket) + ") " + "Exception thrown: " + exception.Message);
                            }
                        }
                    }
                    DiscoveryRequestPayload payload = json[Keys.PAYLOAD].ToObject<DiscoveryRequestPayload>();
                    if (payload != null)
                    {
                        if (payload.SearchForRouters)
                        {
                            // Each batch the search reports through the callback is sent with
                            // LastResponse false; the list that Discovery returns is then sent
                            // once with LastResponse true, and this marks the end for the client.
                            List<KnxInterface> discoveredRouters = Program.Falcon.Discovery(async (routers) =>
                            {
                                await sendResponse(new DiscoveryResponsePayload()
                                {
                                    Routers = routers,
                                    LastResponse = false
                                });
                            });
                            string completeResponse = JsonConvert.SerializeObject(new Message()
                            {
                                MessageType = MessageTypes.DiscoveryResponse,
                                MessageID = msgID,
                                Payload = new DiscoveryResponsePayload()
                                {
                                    Routers = discoveredRouters,
                                    LastResponse = true
                                }
                            });
                            ConsoleWrapper.WriteDebug("Tx complete message:" + completeResponse);
                            // The final message is not awaited, and it can be written while a
                            // partial send started from the callback is still in progress.
                            websocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(completeResponse)), WebSocketMessageType.Text, true, CancellationToken.None);
                        }
                        else
                        {
                            string discoveryResult = JsonConvert.SerializeObject(new Message()
                            {
                                MessageType = MessageTypes.DiscoveryResponse,
                                MessageID = msgID,
                                Payload = new DiscoveryResponsePayload()
                                {
                                    Routers = QueueManagement.GetRoutersFromDB(),
                                    LastResponse = true
                                }
                            });
                            ConsoleWrapper.WriteDebug("Tx from DB: " + discoveryResult);
                            websocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(discoveryResult)), WebSocketMessageType.Text, true, CancellationToken.None);
                        }
                    }
                }
                catch (Exception exception)
                {
                    JObject exceptionJson = Logging.getJsonForException(exception);
                    QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                    ConsoleWrapper.WriteException("Exception thrown: " + exception.Message, _wsManager.GetName(websocket));
                }
            }
        }

        /// <summary>
        /// A new handler is created for each message, so no state is kept between database
        /// operations here.
        /// </summary>
        private void handleDatabaseOperations(WebSocket sender, JToken json)
        {
            DatabaseOperationHandler handler = new DatabaseOperationHandler();
            handler.handle(sender, json);
        }

        /// <summary>
        /// Replies with the routers the named client is subscribed to, under the request's message
        /// ID and stamped with the current UTC time. This method catches nothing, so a failure goes
        /// up to the dispatcher's catch.
        /// </summary>
        private void getSubscriptions(WebSocket webSocket, string clientName, Guid msgID)
        {
            Message responseMsg = new Message()
            {
                MessageType = MessageTypes.GetSubscriptionsResponse,
                MessageID = msgID
            };
            GetSubscriptionsResponsePayload payload = new GetSubscriptionsResponsePayload();
            payload.Routers = QueueManagement.GetSubscriptions(clientName);
            responseMsg.Payload = payload;
            responseMsg.Time = DateTime.UtcNow;
            webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(JToken.FromObject(responseMsg).ToString())), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        /// <summary>
        /// Applies each setting that the payload actually provides, restarting the server on new
        /// ports if a port changed, and writes the settings to disk once at the end if anything
        /// changed. The client is not sent a reply.
        /// </summary>
        private void changeConfiguration(JToken json, string name)
        {
            try
            {
                ChangeConfigurationPayload payload = json[Keys.PAYLOAD].ToObject<ChangeConfigurationPayload>();
                bool saveSettings = false;
                bool restartServer = false;

                // The port block is skipped only when both ports are zero. If Port is 0 and
                // SSLPort is not, a changed Port has its URL reservation removed, nothing new is
                // reserved, 0 is saved as the port, and the server restarts with port 0.
                if (payload.Port != 0 || payload.SSLPort != 0)
                {
                    if (payload.Port != _wsServer.Port)
                    {
                        Utility.removeUrlReservation(_wsServer.Port, false);
                        if (payload.Port != 0)
                        {
                            Utility.reserveUrl(payload.Port, false); ;
                        }
                        Properties.Settings.Default.Port = payload.Port;
                        saveSettings = true;
                        restartServer = true;
                    }
                    if (payload.SSLPort != _wsServer.SslPort)
                    {
                        Utility.removeUrlReservation(_wsServer.SslPort, true);
                        if (payload.SSLPort != 0)
                        {
                            Utility.reserveUrl(payload.SSLPort, true);
                        }
                        // The certificate binding is moved from the SSL port stored in the
                        // settings, which still holds the old value at this point, to the new one.
                        CertificateManager.changeCertBinding(Properties.Settings.Default.SslPort, payload.SSLPort);
                        Properties.Settings.Default.SslPort = payload.SSLPort;
                        restartServer = true;
                        saveSettings = true;
                    }
                    if (restartServer)
                    {
                        // The old server is stopped and replaced; the handlers must be attached to
                        // the new instance, or it would accept connections and never dispatch
                        // their messages.
                        _wsServer.stop();
                        _wsServer = new WebSocketServer(payload.Port, payload.SSLPort);
                        _wsServer.MessageReceived += _wsServer_MessageReceived;
                        _wsServer.Closed += _wsServer_Closed;
                        _wsServer.start(true).Wait();
                        // Example: ports 8080 and 8443 with a payload of 9090 and 8443 change only
                        // the plain port, and the server restarts on 9090 and 8443.
                        JObject message = Logging.getJsonForMessage("Websocket server ports were updated! New ports Port: " + payload.Port
                            + " SSLPort: " + payload.SSLPort + " Websocket restarted and listening on new ports!", null);
                        AddClientMessageToDB(message, name);
                        ConsoleWrapper.WriteInformation(message.ToString(), ConsoleColor.Magenta);
                    }
                }
                else
                {
                    ConsoleWrapper.WriteWarning("Ports cannot be zero! Ports not updated!");
                }

                // A null AutoStart means the setting is left unchanged.
                if (payload.AutoStart != null && payload.AutoStart != Properties.Settings.Default.Autostart)
                {
                    Properties.Settings.Default.Autostart = payload.AutoStart.GetValueOrDefault();
                    saveSettings = true;
                }
                // -1 marks the archive limit as not given; a new value also takes effect at once
                // in QueueManagement and is not only stored.
                if (payload.ArchiveLimit != -1 && payload.ArchiveLimit != Properties.Settings.Default.ArchiveLimit)
                {
                    QueueManagement.archiveLimit = payload.ArchiveLimit;
                    Properties.Settings.Default.ArchiveLimit = payload.ArchiveLimit;
                    saveSettings = true;
                }
                if (payload.Certificate != null &&
                    payload.Certificate.Thumbprint != Properties.Settings.Default.CertificateThumbprint)
                {
                    // The old binding is removed only if a thumbprint is stored. The new
                    // certificate is bound to the SSL port in the settings, which by this point
                    // already holds any new SSL port from this same request.
                    if (Properties.Settings.Default.CertificateThumbprint != null && Properties.Settings.Default.CertificateThumbprint != String.Empty)
                    {
                        CertificateManager.removeCertBinding(Properties.Settings.Default.SslPort);
                    }
                    CertificateManager.bindCertToPort(Properties.Settings.Default.SslPort, payload.Certificate);
                    Properties.Settings.Default.CertificateThumbprint = payload.Certificate.Thumbprint;
                    saveSettings = true;
                }
                if (payload.KeyRingFolderPath != null)
                {
                    // A path that does not exist is rejected with a warning and the previous
                    // folder stays in effect.
                    if (System.IO.Directory.Exists(payload.KeyRingFolderPath))
                    {
                        Properties.Settings.Default.KeyRingFolderPath = payload.KeyRingFolderPath;
                        saveSettings = true;
                    }
                    else
                    {
                        ConsoleWrapper.WriteWarning("KeyRingFolderPath: " + payload.KeyRingFolderPath + " does not exist. Using current keyringpath: " + Properties.Settings.Default.KeyRingFolderPath + " to install keys");
                    }
                }
                if (payload.TelegramBufferTime != null)
                {
                    // TaskTxQ reads this setting on every pass, so a new buffer time affects
                    // expiry of queued messages right away, even before Save.
                    Properties.Settings.Default.TelegramBufferTime = payload.TelegramBufferTime.Value;
                    saveSettings = true;
                }
                if (saveSettings)
                {
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Failed to change configuration keepalive " + exceptionJson.ToString());
            }

        }

        /// <summary>
        /// Reports the ports the running server uses, the autostart and archive limit settings, and
        /// the active and available certificates, under the request's message ID.
        /// </summary>
        private void getConfiguration(WebSocket webSocket, Guid msgID)
        {
            Message responseMsg = new Message()
            {
                MessageID = msgID,
                MessageType = MessageTypes.GetConfigurationResponse,
                Time = DateTime.UtcNow
            };
            GetConfigurationResponsePayload payload = new GetConfigurationResponsePayload()
            {
                Port = _wsServer.Port,
                SSLPort = _wsServer.SslPort,
                AutoStart = Properties.Settings.Default.Autostart,
                ArchiveLimit = Properties.Settings.Default.ArchiveLimit
            };
            payload.ActiveCertificate = CertificateManager.getActiveCert();
            payload.AvailableCertificates = CertificateManager.getAvailableCerts();
            responseMsg.Payload = payload;
            try
            {
                string responseString = JsonConvert.SerializeObject(responseMsg);
                // Only serializing and starting the send are inside the try; the certificate
                // lookups above are not, and their failures go to the dispatcher's catch.
                webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(responseString)), WebSocketMessageType.Text, true, CancellationToken.None);

            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Failed to send getconfiguration response: " + exceptionJson.ToString());
            }
        }

        /// <summary>
        /// Asks the router layer to connect the router given by ID and replies with the success
        /// flag and any error message; the factory's message is given the request's ID so the
        /// client can match the reply.
        /// </summary>
        private void connectRouter(WebSocket webSocket, JToken jToken)
        {
            try
            {
                Guid msgID = jToken[Keys.MESSAGEID].ToObject<Guid>();
                MessageFactory messageFactory = new MessageFactory();
                ConnectRouterResponsePayload responsePayload = new ConnectRouterResponsePayload();
                ConnectRouterRequestPayload contentPayload = jToken[Keys.PAYLOAD].ToObject<ConnectRouterRequestPayload>();
                String errorMessage = null;
                // errorMessage is set through the out parameter and is sent as it is, including
                // null.
                responsePayload.Success = Program.Falcon.connectRouter(contentPayload.ID, out errorMessage);
                responsePayload.ErrorMessage = errorMessage;
                Message response = messageFactory.createMessage(MessageTypes.ConnectRouterResponse, responsePayload);
                response.MessageID = msgID;
                string jsonString = JsonConvert.SerializeObject(response);
                webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(jsonString)), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Failed to deserialize request payload for message type : CONNECT_ROUTER" + exceptionJson.ToString());
            }
        }


        /// <summary>
        /// Same flow as connectRouter, but the reply holds only the success flag, because
        /// disconnectRouter gives back no error text.
        /// </summary>
        private void disconnectRouter(WebSocket webSocket, JToken jToken)
        {
            try
            {
                Guid msgID = jToken[Keys.MESSAGEID].ToObject<Guid>();
                MessageFactory messageFactory = new MessageFactory();
                DisconnectRouterResponsePayload responsePayload = new DisconnectRouterResponsePayload();
                DisconnectRouterRequestPayload contentPayload = jToken[Keys.PAYLOAD].ToObject<DisconnectRouterRequestPayload>();
                responsePayload.Success = Program.Falcon.disconnectRouter(contentPayload.ID);
                Message response = messageFactory.createMessage(MessageTypes.DisconnectRouterResponse, responsePayload);
                response.MessageID = msgID;
                string jsonString = JsonConvert.SerializeObject(response);
                webSocket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(jsonString)), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception ex)
            {
                JObject exceptionJson = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exceptionJson.ToString());
                ConsoleWrapper.WriteException("Failed to deserialize request payload for message type : DISCONNECT_ROUTER" + exceptionJson.ToString());
            }
        }

        /// <summary>
        /// Sets the key ring name on a router and stores the router through
        /// QueueManagement.UpdateRouter; no reply goes back to the sender, and failures go to the
        /// dispatcher's catch.
        /// </summary>
        private void setKeyRing(WebSocket sender, JToken jToken)
        {
            // The running router is handed on whole, so UpdateRouter keeps its other fields and
            // SlotToConnect; an unknown ID reaches UpdateRouter as a router that no one has.
            SetKeyRingPayload payload = jToken[Keys.PAYLOAD].ToObject<SetKeyRingPayload>();
            KnxInterface router = QueueManagement.Routers.Find(r => r.ID == payload.RouterID) ?? new KnxInterface() { ID = payload.RouterID };
            router.KeyRingName = payload.KeyRingName;
            QueueManagement.UpdateRouter(router);
        }
    }
}
