using Knx150ClientApi;
using Knx150ClientApi.FalconModels;
using Knx150ClientApi.Payloads.DatabaseOperations;
using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using Message = Knx150ClientApi.Message;
using ConnectorInfo = Knx150ClientApi.FalconModels.ConnectorInfo;

namespace KnxConsole150.Websocket
{
    class DatabaseOperationHandler
    {
        public DatabaseOperationHandler()
        {

        }

        private static readonly object sendLock = new object();

        private static void sendResponse(WebSocket webSocket, Message responseMessage)
        {
            try
            {
                lock (sendLock)
                {
                    webSocket.SendAsync(
                            new ArraySegment<byte>(
                                Encoding.UTF8.GetBytes(JToken.FromObject(responseMessage).ToString())),
                            WebSocketMessageType.Text,
                            true,
                            new System.Threading.CancellationToken()).Wait();
                }
            }
            catch (Exception e)
            {
                QueueManagement.AddExceptionMessageToDB(e.Message, nameof(DatabaseOperationHandler), nameof(sendResponse));
            }
        }

        internal void handle(WebSocket webSocket, JToken jToken)
        {
            string messageType = null;
            try
            {
                messageType = jToken[Keys.MESSAGETYPE].Value<string>();
            }
            catch (Exception e)
            {
                QueueManagement.AddExceptionMessageToDB(e.Message, nameof(DatabaseOperationHandler), nameof(handle));
            }

            Knx150ClientApi.Message message = Utility.DeserializeRequest<Message>(jToken.ToString());
            string payload = jToken[Keys.PAYLOAD].ToString();
            JObject jPayload = Utility.DeserializeRequest<JObject>(jToken[Keys.PAYLOAD].ToString());


            if (message != null && jPayload != null)
            {

                if (messageType == MessageTypes.CreateClient)
                {
                    handleCreateClient(message, jPayload);
                }
                else if (messageType == MessageTypes.UpdateClient)
                {
                    handleUpdateClient(message, jPayload);
                }
                else if (messageType == MessageTypes.RemoveClient)
                {
                    handleRemoveClient(message, jPayload);
                }
                else if (messageType == MessageTypes.CreateRouter)
                {
                    handleCreateRouter(message, jPayload);
                }
                else if (messageType == MessageTypes.UpdateRouter)
                {
                    handleUpdateRouter(webSocket, message, jPayload);
                }
                else if (messageType == MessageTypes.RemoveRouter)
                {
                    handleRemoveRouter(message, jPayload);
                }
                else if (messageType == MessageTypes.GetClientsRequest)
                {
                    handleGetClients(webSocket, message, jPayload);
                }
                else if (messageType == MessageTypes.GetRoutersRequest)
                {
                    handleGetRouters(webSocket, message, jPayload);
                }
                else if (messageType == MessageTypes.GetLogsRequest)
                {
                    handleGetLogs(webSocket, message, jPayload);
                }
            }

        }


        internal void handleCreateClient(Message message, JObject jPayload)
        {
            CreateClientPayload payload = Utility.DeserializeRequest<CreateClientPayload>(jPayload.ToString());
            if (payload != null)
            {
                QueueManagement.AddClient(
                    new Client()
                    {
                        Name = payload.Name,
                        Password = payload.Password,
                        EmptyQueuesOnLogin = payload.EmptyQueuesOnLogin
                    }
                );
            }
        }

        internal void handleUpdateClient(Message message, JObject jPayload)
        {
            UpdateClientPayload payload = Utility.DeserializeRequest<UpdateClientPayload>(jPayload.ToString());
            if (payload != null)
            {
                QueueManagement.UpdateClient(payload.OldName, payload.NewPassword, payload.EmptyQueuesOnLogin);
            }
        }

        internal void handleRemoveClient(Message message, JObject jPayload)
        {
            RemoveClientPayload payload = Utility.DeserializeRequest<RemoveClientPayload>(jPayload.ToString());
            if (payload != null)
            {
                QueueManagement.RemoveClient(payload.Name);
            }
        }

        internal void handleCreateRouter(Message message, JObject jPayload)
        {
            CreateRouterPayload payload = Utility.DeserializeRequest<CreateRouterPayload>(jPayload.ToString());
            if (payload != null)
            {
                QueueManagement.AddRouter(payload.Router);
            }
        }

        internal void handleUpdateRouter(WebSocket webSocket, Message message, JObject jPayload)
        {
            UpdateRouterPayload payload = Utility.DeserializeRequest<UpdateRouterPayload>(jPayload.ToString());
            if (payload != null)
            {
                KnxInterface updatedRouter = new KnxInterface()
                {
                    ID = payload.OldRouter.ID,
                    Name = payload.NewRouter.Name,
                    ConnectionString = payload.NewRouter.ConnectionString,
                    Passphrase = payload.NewRouter.Passphrase,
                    KeyRingName = payload.NewRouter.KeyRingName,
                    KeyRingPassword = payload.NewRouter.KeyRingPassword,
                    ReconnectTimeout = payload.NewRouter.ReconnectTimeout
                };

                bool updateLogAllCommunication = false;
                bool updateConnectOnAppStart = false;

                if (jPayload.SelectToken($"$.{nameof(payload.NewRouter)}.{nameof(payload.NewRouter.LogAllCommunication)}") != null)
                {
                    updatedRouter.LogAllCommunication = payload.NewRouter.LogAllCommunication;
                    updateLogAllCommunication = true;
                }

                if (jPayload.SelectToken($"$.{nameof(payload.NewRouter)}.{nameof(payload.NewRouter.ConnectOnAppStart)}") != null)
                {
                    updatedRouter.ConnectOnAppStart = payload.NewRouter.ConnectOnAppStart;
                    updateConnectOnAppStart = true;
                }

                if (payload.NewRouter.ConnectorInfo != null)
                {
                    if (payload.NewRouter.ConnectorInfo is ConnectorInfo.IpSecureConnectorInfo newSecureConnectorInfo)
                    {
                        string keyringPassword = Utility.generateRandomString(30);
                        string newConnectionString = Program.Falcon.updateConnectionParameterForRouter(payload.NewRouter.ID, newSecureConnectorInfo, keyringPassword);

                        string keyRingName = newSecureConnectorInfo.KeyRingName ?? updatedRouter.KeyRingName;
                        string knxPassword = newSecureConnectorInfo.KeyRingPassword ?? updatedRouter.KeyRingPassword;

                        if (keyRingName != null && knxPassword != null)
                        {
                            Program.Falcon.updateGroupAddressSecurity(payload.NewRouter.ID, Path.Combine(Properties.Settings.Default.KeyRingFolderPath, keyRingName), knxPassword);
                        }

                        if (newSecureConnectorInfo.TunnelingSlot?.IndividualAddress != null)
                        {
                            updatedRouter.SlotToConnect = newSecureConnectorInfo.TunnelingSlot.IndividualAddress;
                        }

                        updatedRouter.ConnectionString = newConnectionString;
                        if (newConnectionString != null)
                        {
                            updatedRouter.Passphrase = keyringPassword;
                        }

                        updatedRouter.KeyRingName = keyRingName;
                        updatedRouter.KeyRingPassword = knxPassword;
                    }
                    else if (payload.NewRouter.ConnectorInfo is ConnectorInfo.IpConnectorInfo newConnectorInfo)
                    {
                        KnxInterface router = QueueManagement.Routers.Find(r => r.ID == updatedRouter.ID);
                        string newConnectionString = Program.Falcon.updateConnectionParameterForRouter(payload.NewRouter.ID, newConnectorInfo, null);
                        if (newConnectorInfo.SlotToConnect?.IndividualAddress != null)
                        {
                            updatedRouter.SlotToConnect = newConnectorInfo.SlotToConnect.IndividualAddress;
                        }
                        if (router != null)
                        {
                            updatedRouter.ConnectionString = newConnectionString;
                            string keyRingName = updatedRouter.KeyRingName;
                            string knxPassword = updatedRouter.KeyRingPassword;


                            if (keyRingName != null && knxPassword != null)
                            {
                                Program.Falcon.updateGroupAddressSecurity(payload.NewRouter.ID, Path.Combine(Properties.Settings.Default.KeyRingFolderPath, keyRingName), knxPassword);
                            }
                        }
                        else
                        {
                            ConsoleWrapper.WriteException($"The router with the ID {updatedRouter.ID} that should be updated could not be found in the database router list", ID: updatedRouter.ID);
                        }
                    }
                }
                QueueManagement.UpdateRouter(updatedRouter, updateLogAllCommunication, updateConnectOnAppStart);
            }
            else
            {
                ConsoleWrapper.WriteException("Router update could not be succesfully desrialized", webSocket);
            }

        }

        internal void handleRemoveRouter(Message message, JObject jPayload)
        {
            RemoveRouterPayload payload = Utility.DeserializeRequest<RemoveRouterPayload>(jPayload.ToString());
            if (payload != null)
            {
                QueueManagement.RemoveRouter(payload.Router);
            }
        }

        internal void handleGetClients(WebSocket webSocket, Message message, JObject jPayload)
        {
            GetClientsRequestPayload payload = Utility.DeserializeRequest<GetClientsRequestPayload>(jPayload.ToString());
            if (payload != null)
            {
                Message responseMessage = new Message();
                responseMessage.MessageID = message.MessageID;
                responseMessage.MessageType = MessageTypes.GetClientsResponse;

                GetClientsResponsePayload responsePayload = new GetClientsResponsePayload();
                responsePayload.EmptyQueuesOnLogin = new List<bool>();
                responsePayload.Names = new List<string>();
                if (payload.GetAll)
                {
                    List<Client> clients = (QueueManagement.GetClientsFromDB() ?? new List<Client>());
                    foreach (Client client in clients)
                    {
                        responsePayload.Names.Add(client.Name);
                        responsePayload.EmptyQueuesOnLogin.Add(client.EmptyQueuesOnLogin);
                    }
                }
                else
                {
                    List<Client> clients = (QueueManagement.GetClientsFromDB() ?? new List<Client>());
                    foreach (Client client in clients)
                    {
                        if (payload.Names.Contains(client.Name))
                        {
                            responsePayload.Names.Add(client.Name);
                            responsePayload.EmptyQueuesOnLogin.Add(client.EmptyQueuesOnLogin);
                        }
                    }
                }

                responseMessage.Payload = responsePayload;
                sendResponse(webSocket, responseMessage);
            }
        }

        internal void handleGetRouters(WebSocket webSocket, Message message, JObject jPayload)
        {
            GetRoutersRequestPayload payload = Utility.DeserializeRequest<GetRoutersRequestPayload>(jPayload.ToString());
            if (payload != null)
            {
                Message responseMessage = new Message();
                responseMessage.MessageID = message.MessageID;
                responseMessage.MessageType = MessageTypes.GetRoutersResponse;

                GetRoutersResponsePayload responsePayload = new GetRoutersResponsePayload();


                List<KnxInterface> allRouters = QueueManagement.GetRoutersFromDB();
                if (payload.GetAll)
                {
                    responsePayload.Routers = allRouters;
                }
                else
                {
                    List<KnxInterface> filteredRouters = new List<KnxInterface>();
                    foreach (KnxInterface interf in allRouters)
                    {
                        if (payload.IDs.Exists(id => new Guid(id) == interf.ID))
                        {
                            filteredRouters.Add(interf);
                        }
                    }
                    responsePayload.Routers = filteredRouters;
                }
                foreach (var interf in responsePayload.Routers)
                {
                    (bool IsConnected, BusConnectionDetail state) connectionStatus = Program.Falcon.GetConnectionState(interf.ID);
                    interf.IsConnected = connectionStatus.IsConnected;
                    interf.ConnectionState = connectionStatus.state;
                }

                if (payload.Discover)
                {
                    // A search that failed gives null and finds nothing.
                    List<KnxInterface> discoveredInterfaces = Program.Falcon.IpDiscovery(responsePayload.Routers) ?? new List<KnxInterface>();
                    responsePayload.Routers.Clear();
                    discoveredInterfaces.ForEach((interf) => { responsePayload.Routers.Add(interf); });
                }

                responseMessage.Payload = responsePayload;
                sendResponse(webSocket, responseMessage);
            }
        }

        internal void handleGetLogs(WebSocket webSocket, Message message, JObject jPayload)
        {
            GetLogsRequestPayload payload = Utility.DeserializeRequest<GetLogsRequestPayload>(jPayload.ToString());
            if (payload != null)
            {
                Message responseMessage = new Message();
                responseMessage.MessageID = message.MessageID;
                responseMessage.MessageType = MessageTypes.GetLogsResponse;

                GetLogsResponsePayload responsePayload = new GetLogsResponsePayload();
                responsePayload.Logs = QueueManagement.GetLogs(payload.Start, payload.Count, payload.Search, out int filtered);
                responsePayload.FilteredLogs = filtered;
                responsePayload.AvailableLogs = QueueManagement.GetLogCount();

                responseMessage.Payload = responsePayload;
                sendResponse(webSocket, responseMessage);
            }
        }
    }
}
