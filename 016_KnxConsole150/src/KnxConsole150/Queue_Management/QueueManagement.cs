/*
 * Keeps the broker's in-memory queue registry and its database side in step: clients, routers,
 * tunneling slots, subscriptions and the message log. Start builds four concurrent dictionaries of
 * queues, two keyed by client name and two by router Guid. It fills them from the database and
 * then launches the two transfer threads. The add, remove and update methods write the database
 * first and touch the queues, the static Routers list and Program.Falcon only after that write
 * succeeds. Every database access opens its own short-lived ClientRouterDBContext. Each log write
 * may first prune the Logs table, at most once an hour and only while QueueThreadsRunning is true.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.IO;
using System.Threading;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Knx150ClientApi;
using Knx150ClientApi.Models;
using KnxConsole150.Models.Database;
using KnxConsole150.Helper;
using Knx150ClientApi.Payloads;
using Newtonsoft.Json.Linq;
using Knx150ClientApi.FalconModels;
using Knx150ClientApi.FalconModels.ConnectorInfo;
namespace KnxConsole150.Queue_Management {
    internal class QueueManagement {

        /// <summary>
        /// Time of the last log-table prune, in UTC. It starts at DateTime.MinValue, so the first
        /// CleanTheDB call after Start always scans.
        /// </summary>
        static DateTime previousScanTime;
        /// <summary>
        /// Size limit for the Logs table in megabytes, compared by CleanTheDB against the table
        /// size it estimates from PostgreSQL statistics.
        /// </summary>
        internal static int archiveLimit;
        /// <summary>
        /// Per-client outgoing queues, keyed by client name. An entry is added when a client is
        /// loaded or created and removed with the client.
        /// </summary>
        internal static ConcurrentDictionary<string, ConcurrentQueue<QueueMessages.ClientQueueMessage>> ClientTXQs;
        /// <summary>
        /// Per-router queues of ClientSendMessage, keyed by router ID. AddMessageToSendQueue fans
        /// server messages into every one of them.
        /// </summary>
        internal static ConcurrentDictionary<Guid, ConcurrentQueue<QueueMessages.ClientSendMessage>> RouterTXQs;
        /// <summary>
        /// Per-client queues of RouterSendMessage, keyed by client name. EmptyClientQueues drains
        /// only this dictionary.
        /// </summary>
        internal static ConcurrentDictionary<string, ConcurrentQueue<QueueMessages.RouterSendMessage>> ClientRXQs;
        /// <summary>
        /// Per-router queues of RouterQueueMessage, keyed by router ID. They are created and
        /// removed together with the matching RouterTXQs entry.
        /// </summary>
        internal static ConcurrentDictionary<Guid, ConcurrentQueue<QueueMessages.RouterQueueMessage>> RouterRXQs;
        /// <summary>
        /// In-memory copies of the routers in the database. UpdateRouter patches these objects in
        /// place, and AddRouterToList refuses a second entry with the same ID.
        /// </summary>
        internal static List<KnxInterface> Routers;
        /// <summary>
        /// Set true by Start just before the threads launch and cleared by Stop. CleanTheDB does no
        /// pruning while it is false.
        /// </summary>
        internal static Boolean QueueThreadsRunning = false;
        private static Thread RXRouterToRXClient_thread;
        private static Thread TXClientToTXRouter_thread;
        
        /// <summary>
        /// Returns false if any step reports failure, but the threads are started in every case.
        /// Because of the short-circuit &amp;&amp;, a failed step skips every later step joined
        /// with &amp;&amp;, so a failed database check means routers and client queues are never
        /// loaded.
        /// </summary>
        internal static bool Start()
        {
            bool mainStatus = true;
            //Initialize the Queues
            ClientTXQs = new ConcurrentDictionary<string, ConcurrentQueue<QueueMessages.ClientQueueMessage>>();
            RouterTXQs = new ConcurrentDictionary<Guid, ConcurrentQueue<QueueMessages.ClientSendMessage>>();
            ClientRXQs = new ConcurrentDictionary<string, ConcurrentQueue<QueueMessages.RouterSendMessage>>();
            RouterRXQs = new ConcurrentDictionary<Guid, ConcurrentQueue<QueueMessages.RouterQueueMessage>>();

            Routers = new List<KnxInterface>();

            // Begins with attempt number 1, which allows up to ten delayed retries inside
            // CheckDatabaseConnection.
            mainStatus = mainStatus && CheckDatabaseConnection(1);

            ConsoleWrapper.WriteDebug("DB connected...");
            // Add all the routers to the queue
            mainStatus = mainStatus && SetRoutersInQueue();
            ConsoleWrapper.WriteDebug("Routers queued...");

            //Initialize the queues for the clients that exist in the database
            List<Client> dbClients = GetClientsFromDB() ?? new List<Client>();
            // A null result from GetClientsFromDB (a read failure) is treated like an empty table,
            // so the default client is inserted in both cases. That AddClient call creates the
            // default client's queues itself, because dbClients stays empty and the loop below
            // does nothing.
            if (dbClients.Count <= 0)
            {
                //Add one default client if there are no clients in the database
                AddClient(new Client(KnxConsole150.Properties.Resources.defaultKNXClient, KnxConsole150.Properties.Resources.defaultKNXClientPassword)
                {
                    EmptyQueuesOnLogin = true
                });
            }

            foreach (Client c in dbClients)
            {
                // TryAdd returns false for a name that already has a queue. After that, && stops
                // all further TryAdd calls for the remaining clients.
                mainStatus = mainStatus && ClientTXQs.TryAdd(c.Name, new ConcurrentQueue<QueueMessages.ClientQueueMessage>());
                mainStatus = mainStatus && ClientRXQs.TryAdd(c.Name, new ConcurrentQueue<QueueMessages.RouterSendMessage>());
            }

            ConsoleWrapper.WriteDebug("Queues added...");
            // Instantiate the threads that do the queue management
            RXRouterToRXClient_thread = new Thread(new ThreadStart(RXRouterToRXClientThread.RXRouterToRXClient));
            TXClientToTXRouter_thread = new Thread(new ThreadStart(TXClientToTXRouterThread.TXClientToTXRouter));
            
            //Tell the queue management thread it's ready to start
            QueueThreadsRunning = true;

            //Finally Start the threads
            RXRouterToRXClient_thread.Start();
            TXClientToTXRouter_thread.Start();

            // Reports the combined status of the database check, router loading and client queue
            // creation. The threads run whatever this value is.
            return mainStatus;
        }

        /// <summary>
        /// Queues a message of the server itself (e.g. a device discovery notice) to every router
        /// queue, as sent by the server.
        /// </summary>
        internal static void AddMessageToSendQueue(ToRouterMessageModel message)
        {
            // Each router queue gets its own ClientSendMessage with a fresh MessageID, but all of
            // them point at the same message object. With no routers loaded, nothing is enqueued.
            foreach (var routerQueue in RouterTXQs.Values)
            {
                routerQueue.Enqueue(new QueueMessages.ClientSendMessage
                {
                    MessageID = Guid.NewGuid(),
                    ClientName = KnxConsole150.Properties.Resources.server,
                    Time = DateTime.UtcNow,
                    Message = message
                });
            }
        }

        /// <summary>
        /// Only clears the flag. The threads are neither joined nor interrupted here, so they may
        /// still be running when this returns.
        /// </summary>
        internal static void Stop()
        {
            if (QueueThreadsRunning)
            {
                //Tell the thread to stop
                QueueThreadsRunning = false;
            }
        }
        /// <summary>
        /// The outcome depends on the order of calls: Start must have created Routers and the
        /// router dictionaries before this runs.
        /// </summary>
        private static bool SetRoutersInQueue()
        {
            bool status = true;

            // GetRoutersFromDB returns whatever it collected before a failure, so a partial list
            // can be queued here without this method seeing an error.
            List<KnxInterface> DBRouters = GetRoutersFromDB();

            foreach (KnxInterface router in DBRouters)
            {
                Routers.Add(router);
                // Every router is appended to Routers, but once one TryAdd fails, && skips the
                // queue creation for that router and all routers after it.
                status = status && RouterTXQs.TryAdd(router.ID, new ConcurrentQueue<QueueMessages.ClientSendMessage>());
                status = status && RouterRXQs.TryAdd(router.ID, new ConcurrentQueue<QueueMessages.RouterQueueMessage>());

            }

            return status;
        }

        /// <summary>
        /// Recomputes PBKDF2 over the entered password with the stored salt and compares the result
        /// with the stored hash. An unknown username makes First throw InvalidOperationException,
        /// which is not caught here and reaches the caller.
        /// </summary>
        internal static bool AuthenticateClient(string username, string password)
        {
            using (ClientRouterDBContext dBContext = new ClientRouterDBContext())
            {
                ClientDBModel client = dBContext.Clients.First(x => x.Name.Equals(username));
                byte[] HashedPassword = client.HashedPassword;
                byte[] Salt = client.Salt;
                // This constructor uses the library's default iteration count and hash. That must
                // stay the same as the constructor used in AddClient and UpdateClient, or no
                // stored hash will match again.
                using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, Salt))
                {
                    // Twenty bytes, the same length AddClient stores. Hashes of different lengths
                    // would never compare equal.
                    byte[] enteredHashpassword = pbkdf2.GetBytes(20);
                    bool match = Utility.verifyInput(enteredHashpassword, HashedPassword);
                    // The receive queue is emptied only after a successful match, only for clients
                    // flagged EmptyQueuesOnLogin, and only when the telegram buffer time setting
                    // is zero or below. A positive buffer time keeps queued messages across
                    // logins.
                    if (match && client.EmptyQueuesOnLogin && KnxConsole150.Properties.Settings.Default.TelegramBufferTime <= 0)
                    {
                        EmptyClientQueues(username);
                    }
                    return match;
                }

            }

        }

        /// <summary>
        /// Drains only the client's ClientRXQs queue, one TryDequeue at a time until it reports
        /// empty. The ClientTXQs queue is left as it is.
        /// </summary>
        internal static void EmptyClientQueues(string clientName)
        {
            try
            {
                ConsoleWrapper.WriteDebug("Emptying " + clientName + "'s recieve queue");
                 
                // Indexing a name with no queue throws KeyNotFoundException. The catch logs it to
                // the database and the method returns normally.
                QueueMessages.RouterSendMessage item;
                while (ClientRXQs[clientName].TryDequeue(out item));
            }
            catch (Exception ex)
            {
                AddExceptionMessageToDB(ex.Message);
            }
        }

        /// <summary>
        /// Maps each RouterDbModel to a KnxInterface ordered by name and marks it ExistsInDatabase.
        /// Passphrases are copied from the model's decrypted properties.
        /// </summary>
        internal static List<KnxInterface> GetRoutersFromDB()
        {
            List<KnxInterface> routers = new List<KnxInterface>();
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    foreach (RouterDbModel router in (from r in dbContext.Routers orderby r.Name select r))
                    {
                        // GetConnectorInfo runs inside this loop and opens further contexts per
                        // router, through GetTunnelingSlotsForRouter, while this context is still
                        // enumerating Routers.
                        routers.Add(new KnxInterface
                        {
                            Name = router.Name,
                            ID = router.ID,
                            HardwareID = router.HardwareID,
                            ConnectionString = router.ConnectionString,
                            Passphrase = router.DecryptedPassphrase,
                            LogAllCommunication = router.LogAllCommunication,
                            ConnectOnAppStart = router.ConnectOnAppStart,
                            ReconnectTimeout = router.ReconnectTimeout,
                            KeyRingName = router.KeyRingName,
                            KeyRingPassword = router.DecryptedKeyRingPassphrase,
                            IPAddress = router.IPAddress,
                            IPPort = router.IPPort,
                            LocalAddress = router.LocalAddress,
                            UseNat = router.UseNat,
                            IndividualAddress = router.IndividualAddress,
                            SupportsSecure = router.SupportsSecure,
                            ExistsInDatabase = true,
                            UsbDeviceID = router.UsbDeviceID,
                            UsbDevicePath = router.UsbDevicePath,
                            InterfaceType = router.InterfaceType,
                            MulticastAddress = router.MulticastAddress,
                            ConnectorInfo = GetConnectorInfo(router),
                            SlotToConnect = router.SlotToConnect
                        });
                    }
                }

                return routers;
            }
            catch (Exception exc)
            {
                JObject json = Logging.getJsonForException(exc);
                AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(KnxConsole150.Properties.Resources.errGetRouters + json.ToString(), null, true);
                // Returns the routers mapped before the exception rather than an empty list, so
                // callers may get a partial list with no error indication beyond the log.
                return routers;
            }
        }

        /// <summary>
        /// Builds the connector description for the router's InterfaceType. Any other type leaves
        /// the result null, and so does a failure such as a null IPPort on a tunnel type.
        /// </summary>
        private static ConnectorInfo GetConnectorInfo(RouterDbModel router)
        {
            ConnectorInfo connectorInfo = null;
            try
            {
                switch (router.InterfaceType)
                {
                    // Routing connectors carry the multicast address and the router's tunneling
                    // slots, but no IP address or port.
                    case InterfaceType.Router:
                        {
                            connectorInfo = new IpRoutingConnectorInfo()
                            {
                                 ConnectorType = ConnectorInfoType.IpRouting,
                                 MulticastAddress = router.MulticastAddress,
                                TunnelingSlots = GetTunnelingSlotsForRouter(router.ID)
                            };
                            break;
                        }

                    case InterfaceType.Tunnel:
                        {
                            // Port uses IPPort.Value, so a tunnel router with no stored port
                            // throws InvalidOperationException. The catch turns that into a
                            // warning and a null result.
                            connectorInfo = new IpTunnelingConnectorInfo()
                            {
                                ConnectorType = ConnectorInfoType.IpTunneling,
                                IpAddress = router.IPAddress,
                                Port = (ushort)router.IPPort.Value,
                                TunnelingSlots = GetTunnelingSlotsForRouter(router.ID)
                            };
                            break;
                        }
                        
                    case InterfaceType.IpSecure:
                        {
                            // Secure connectors reuse the tunneling connector shape; only
                            // ConnectorType marks them as secure.
                            connectorInfo = new IpTunnelingConnectorInfo()
                            {
                                ConnectorType = ConnectorInfoType.IpSecure,
                                IpAddress = router.IPAddress,
                                Port = (ushort)router.IPPort.Value,
                                TunnelingSlots = GetTunnelingSlotsForRouter(router.ID)
                            };
                            break;
                        }

                    case InterfaceType.USB:
                        {
                            // USB connectors get no tunneling slots, unlike the three IP cases.
                            connectorInfo = new UsbConnectorInfo()
                            {
                                ConnectorType = ConnectorInfoType.Usb,
                                DeviceId = router.UsbDeviceID,
                                DevicePath = router.UsbDevicePath,
                            };
                            break;
                        }
                }
            }
            catch (Exception exc)
            {
                JObject json = Logging.getJsonForException(exc);
                AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteWarning(KnxConsole150.Properties.Resources.errGetConnectionInfo);
            }
            // The result is null whenever the switch matched no case or the try failed.
            return connectorInfo;
        }


        /// <summary>
        /// Returns an empty list, never null. A failure is logged and also yields an empty list, so
        /// callers cannot tell "no slots" from "lookup failed".
        /// </summary>
        internal static List<TunnelingSlot> GetTunnelingSlotsForRouter(Guid RouterID)
        {
            List<TunnelingSlot> tunnelingSlots = new List<TunnelingSlot>();
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    // Single throws when no router or more than one router has this ID, and ToList
                    // throws when the navigation collection is null. Both end in the catch below.
                    List<TunnelingSlotDbModel> tunnelingSlotDbModels = dbContext.Routers.Single(x => x.ID == RouterID).TunnelingSlots.ToList();
                    if (tunnelingSlotDbModels != null)
                    {
                        foreach (TunnelingSlotDbModel slot in tunnelingSlotDbModels)
                        {
                            tunnelingSlots.Add(new TunnelingSlot()
                            {
                                ID = slot.ID,
                                IndividualAddress = slot.IndividualAddress,
                                Status = slot.Status
                            });
                        }
                    }
                }

                // Each slot is copied with its ID, IndividualAddress and Status.
                return tunnelingSlots;
            }
            catch (Exception exc)
            {
                JObject json = Logging.getJsonForException(exc);
                AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(KnxConsole150.Properties.Resources.errGetTunnelingSlot + json.ToString());
                return tunnelingSlots;
            }
        }
        /// <summary>
        /// Returns only names and the EmptyQueuesOnLogin flag; password hashes and salts are not
        /// copied. On failure it returns null, not an empty list, which Start coalesces.
        /// </summary>
        internal static List<Client> GetClientsFromDB()
        {
            List<Client> clients = new List<Client>();
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    foreach (ClientDBModel client in dbContext.Clients.Select(c => c))
                    {
                        clients.Add(new Client { Name = client.Name, EmptyQueuesOnLogin = client.EmptyQueuesOnLogin });
                    }
                }
                return clients;
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                // The null here is what makes Start insert the default client even when clients
                // exist but could not be read.
                return null;
            }
        }

        /// <summary>
        /// Inserts an already hashed password and its salt. The public overload computes both, so
        /// this one never sees the plain password.
        /// </summary>
        private static bool AddClient(Client client, byte[] clientHashPass, byte[] clientSalt)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    dbContext.Clients.Add(new ClientDBModel
                    {
                        Name = client.Name,
                        HashedPassword = clientHashPass,
                        Salt = clientSalt,
                        EmptyQueuesOnLogin = client.EmptyQueuesOnLogin
                    });
                    dbContext.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                string error = Logging.getJsonForException(ex).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
        }

        /// <summary>
        /// Any failure returns false after logging, including a username with no matching row, for
        /// which FirstOrDefault yields null.
        /// </summary>
        private static bool RemoveClientFromDB(string username)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    dbContext.Clients.Remove(dbContext.Clients.FirstOrDefault(m => m.Name == username));
                    dbContext.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                string error = Logging.getJsonForException(ex).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
        }

        /// <summary>
        /// Overwrites the hash, the salt and the login flag together. An unknown username gives a
        /// null client, and the assignment that follows throws into the catch, so the result is
        /// false.
        /// </summary>
        private static bool UpdateClient(string username, byte[] password, byte[] salt, bool UpdateEmptyqueueOnlogin)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    ClientDBModel client = dbContext.Clients.FirstOrDefault(m => m.Name == username);
                    client.HashedPassword = password;
                    client.Salt = salt;
                    client.EmptyQueuesOnLogin = UpdateEmptyqueueOnlogin;
                    dbContext.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                string error = Logging.getJsonForException(ex).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
        }

        /// <summary>
        /// Hashes the plain password, stores the client, then creates its two queues. It returns
        /// false if the database insert fails or queue creation throws.
        /// </summary>
        internal static bool AddClient(Client client)
        {
            //Hash the client's password with pbkdf2 and store it
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(client.Password, 20))
            {
                // Rfc2898DeriveBytes with a salt size of 20 generates a random 20-byte salt. It is
                // stored next to the hash so AuthenticateClient can repeat the derivation.
                byte[] salt = pbkdf2.Salt;
                byte[] hashPassword = pbkdf2.GetBytes(20);
                if(AddClient(client, hashPassword, salt))
                {
                    try
                    {
                        //Create a Tx Q and an Rx Q for the client in the dictionary
                        ClientTXQs.TryAdd(client.Name, new ConcurrentQueue<QueueMessages.ClientQueueMessage>());
                        // TryAdd results are ignored, so a name that already has queues keeps its
                        // existing queues and still returns true.
                        ClientRXQs.TryAdd(client.Name, new ConcurrentQueue<QueueMessages.RouterSendMessage>());
                    }
                    catch (Exception ex)
                    {
                        JObject json = Logging.getJsonForException(ex);
                        AddExceptionMessageToDB(json.ToString());
                        ConsoleWrapper.WriteException(KnxConsole150.Properties.Resources.errClientQueueFailed + json.ToString());
                        return false;
                    }
                    return true;
                }                
            }
            // Reached only when the database insert failed. No queues are created in that case.
            return false;
        }

        /// <summary>
        /// The queues are touched only after the database row is gone. The result is true only if
        /// the database removal and both dictionary removals all succeed.
        /// </summary>
        internal static bool RemoveClient(string username)
        {

            bool success = false;
            if (RemoveClientFromDB(username))
            {
                ConcurrentQueue<QueueMessages.ClientQueueMessage> clientTxQueue;
                success = ClientTXQs.TryRemove(username, out clientTxQueue);

                ConcurrentQueue<QueueMessages.RouterSendMessage> clientRxQueue;
                // &= does not short-circuit, so the receive queue is still removed when the
                // transmit queue was missing. The result is then false.
                success &= ClientRXQs.TryRemove(username, out clientRxQueue);
            }
            return success;
        }

        /// <summary>
        /// Each update generates a new random salt, so the stored salt changes even when the
        /// password is the same.
        /// </summary>
        internal static bool UpdateClient(string username, string password, bool UpdateEmptyqueueOnlogin)
        {
            // Same derivation parameters as AddClient: a 20-byte salt, a 20-byte hash and default
            // iterations. AuthenticateClient depends on all three matching.
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(password, 20))
            {
                byte[] salt = pbkdf2.Salt;
                byte[] hashPassword = pbkdf2.GetBytes(20);
                if(UpdateClient(username, hashPassword, salt, UpdateEmptyqueueOnlogin))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes a log row for a message unless logging is switched off for the routers involved.
        /// SendToRouter messages are logged only if every router named in the payload has
        /// LogAllCommunication set. ReceiveFromRouter messages are logged only if the router whose
        /// ID string equals username has it set. All other message types are always logged.
        /// </summary>
        internal static void AddMessageToDB(string payloadString, string messageType, Guid messageID, string Source, string username="")
        {
            // The prune runs before the insert and outside the try, so an exception thrown while
            // pruning stops this call before any log row is written.
            CleanTheDB();
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    bool isNeededForLogging = true;

                    var deserialized = Utility.DeserializeRequest<JToken>(payloadString);
                    if (messageType == MessageTypes.SendToRouter)
                    {
                        // Reads the payload member of the deserialized request as a
                        // SendToRouterPayload. A missing payload member or a null Routers list
                        // throws into the catch, and nothing is logged.
                        SendToRouterPayload payload = deserialized[KnxConsole150.Properties.Resources.payload].ToObject<SendToRouterPayload>();


                        // This is a deferred query, so each Any below sends its own database
                        // query.
                        var selecedRouters = dbContext.Routers.Where(r => r.LogAllCommunication);

                        foreach (var router in payload.Routers)
                        {
                            // The non-short-circuit & keeps looping after a false result, but one
                            // router without logging makes the whole message unlogged. An empty
                            // router list leaves the value true, so the message is logged.
                            isNeededForLogging = isNeededForLogging & selecedRouters.Any(r => r.ID == router.ID);
                        }

                    }
                    else if (messageType == MessageTypes.ReceiveFromRouter)
                    {
                        // For received messages the username argument holds the router ID as a
                        // string, compared with the ID's ToString form.
                        isNeededForLogging = dbContext.Routers.Any(r => r.LogAllCommunication && r.ID.ToString().Equals(username));
                    }

                    if (isNeededForLogging)
                    {
                        // Time is taken from DateTime.Now, local time, while the prune timer uses
                        // UtcNow. CleanTheDB orders deletions by this field.
                        dbContext.Logs.Add(new LogDBModel
                        {
                            MessageID = messageID,
                            Payload = payloadString,
                            MessageType = messageType,
                            Source = Source,
                            Time = DateTime.Now
                        });
                        dbContext.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                string error = Logging.getJsonForException(ex).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
            }
        }

        /// <summary>
        /// The caller attributes are filled in by the compiler, so callers normally pass only the
        /// message. The stored row is tagged with the server resource as its MessageType.
        /// </summary>
        internal static void AddExceptionMessageToDB(string message, [CallerMemberName] string callerMemberName = null, [CallerFilePath] string callerFilePath = null, [CallerLineNumber] int callerLineNumber = 0)
        {
           
            // Called outside the try, like in AddMessageToDB, so an exception from the prune
            // reaches the caller.
            CleanTheDB();

            try
            {
                string tempMessage = string.Empty;

                if (callerMemberName != null && callerFilePath != null)
                {
                    tempMessage += callerMemberName + " at " + Path.GetFileName(callerFilePath) + ":"+ callerLineNumber + "<br/>";
                }

                tempMessage += message;

                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    dbContext.Logs.Add(new LogDBModel
                    {
                          MessageID  = Guid.NewGuid(),
                          Payload = tempMessage,
                          MessageType = KnxConsole150.Properties.Resources.server,
                          Time = DateTime.Now
                    });
                    dbContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                // The failure goes only to the console, so a failing database does not lead back
                // into this method.
                ConsoleWrapper.WriteException(Logging.getJsonForException(ex).ToString());
            }
        }

        /// <summary>
        /// Trims the Logs table to about archiveLimit megabytes by deleting the oldest rows by
        /// Time. It does work only when an hour has passed since the last scan and the queue
        /// threads are flagged as running.
        /// </summary>
        private static void CleanTheDB()
        {
            // With previousScanTime still at its default, the first call after Start always scans.
            // After that, calls inside the hour return at once.
            if (previousScanTime.AddHours(1) < DateTime.UtcNow && QueueThreadsRunning)
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    LogSizeModel currentSize = null;
                    double currentSizeInMBytes;
                    int numRecordsToDelete;

                    // Estimates from PostgreSQL's pg_class statistics rather than counting rows.
                    // NULLIF makes average_size null instead of dividing by zero when relpages is
                    // 0. The match is by table name only, in any schema.
                    const string logSize = @"SELECT
                                (pgClass.reltuples / NULLIF(pgClass.relpages, 0))::BIGINT AS average_size,
                                pgClass.reltuples::BIGINT AS row_count
                                FROM pg_class pgClass INNER JOIN pg_namespace pgNamespace ON
                                (pgNamespace.oid = pgClass.relnamespace)
                                WHERE pgClass.relname = 'Logs'";

                    try
                    {
                        // A failed statistics query is only written to the console; currentSize
                        // stays null and nothing is deleted.
                        currentSize = Microsoft.EntityFrameworkCore.RelationalDatabaseFacadeExtensions.SqlQueryRaw<LogSizeModel>(dbContext.Database, logSize).FirstOrDefault();
                    }
                    catch (Exception exc)
                    {
                        ConsoleWrapper.WriteException(Logging.getJsonForException(exc).ToString());
                    }
                    if (currentSize != null)
                    {
                        // The product of the two statistics, scaled by one million. For example,
                        // average_size 50 and row_count 200000 give 10,000,000 / 1,000,000 = 10.
                        currentSizeInMBytes = (double)(currentSize.average_size * currentSize.row_count) / 1000000;
                        // With archiveLimit 8 and an estimate of 10, the excess is 2. Then 2 *
                        // 1,000,000 / 50 = 40000 of the oldest rows are selected for deletion.
                        if (currentSizeInMBytes > archiveLimit)
                        {
                            // calculate how many records to delete: the excess over the limit,
                            // in bytes, divided by the average size
                            numRecordsToDelete = (int)((currentSizeInMBytes - archiveLimit) * 1000.0 * 1000.0 / (double)currentSize.average_size);
                            try
                            {
                                // All selected rows are loaded into memory and then deleted in one
                                // SaveChanges.
                                List<LogDBModel> toBeRemoved = dbContext.Logs.OrderBy(q => q.Time).Take(numRecordsToDelete).ToList();
                                dbContext.Logs.RemoveRange(toBeRemoved);
                                dbContext.SaveChanges();
                            }
                            catch (Exception exc)
                            {
                                ConsoleWrapper.WriteException(Logging.getJsonForException(exc).ToString());
                            }
                            // Reports the computed count even when the delete above failed and was
                            // only written to the console.
                            ConsoleWrapper.WriteDebug(KnxConsole150.Properties.Resources.msgArchivedRemoved + numRecordsToDelete);
                        }
                    }
                }
                ConsoleWrapper.WriteDebug(KnxConsole150.Properties.Resources.msgArchiveScan);
                // Set after every scan, including failed ones, so the next attempt is an hour away
                // either way.
                previousScanTime = DateTime.UtcNow;
            }
        }

        // Add a tunneling slot with given routerid
        internal static bool AddTunnelingSlot(Guid routerID, TunnelingSlot tunnelingSlot)
        {
            // The slot row is saved even when no router has routerID; it is then stored without a
            // relation and the method still returns true.
            bool status = false;
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    // Add a tunneling slot that has no relations established
                    TunnelingSlotDbModel tunnelingSlotDbModel = dbContext.TunnelingSlots.Add(new TunnelingSlotDbModel
                    {
                        ID = tunnelingSlot.ID.GetValueOrDefault(),
                        IndividualAddress = tunnelingSlot.IndividualAddress,
                        Status = tunnelingSlot.Status
                    }).Entity;

                    // Get the relevant router and establish the relationship
                    RouterDbModel router = dbContext.Routers.Where(r => r.ID == routerID).FirstOrDefault();
                    // The relation is set from the router's side, through its TunnelingSlots
                    // collection, so both changes are written by the single SaveChanges below.
                    if (router != null)
                    {
                        router.TunnelingSlots.Add(tunnelingSlotDbModel);
                    }
                    // Save changes
                    dbContext.SaveChanges();
                    // A null slot ID was stored as Guid.Empty by GetValueOrDefault above.
                    status = true;
                }
                return status;
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
         }

        /// <summary>
        /// Inserts the router row and, if a slot address is given, a tunneling slot for it. The
        /// router is saved first so that AddTunnelingSlot's own context can find it by ID.
        /// </summary>
        private static bool AddRouterToDB(KnxInterface router)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    // A null passphrase is stored as an empty string. The individual address is
                    // normalised through Utility.standarizePhysicalAddress before storage.
                    RouterDbModel routerdbModel = new RouterDbModel
                    {
                        ID = router.ID,
                        ConnectionString = router.ConnectionString,
                        DecryptedPassphrase = router.Passphrase ?? String.Empty,
                        Name = router.Name,
                        LogAllCommunication = router.LogAllCommunication,
                        HardwareID = router.HardwareID,
                        ConnectOnAppStart = router.ConnectOnAppStart,
                        ReconnectTimeout = router.ReconnectTimeout,
                        LocalAddress = router.LocalAddress,
                        IPAddress = router.IPAddress,
                        IPPort = router.IPPort,
                        UseNat = router.UseNat,
                        IndividualAddress = Utility.standarizePhysicalAddress(router.IndividualAddress),
                        SlotToConnect = router.SlotToConnect,
                        SupportsSecure = router.SupportsSecure,
                        KeyRingName = router.KeyRingName,
                        DecryptedKeyRingPassphrase = router.KeyRingPassword,
                        InterfaceType = router.InterfaceType,
                        MulticastAddress = router.MulticastAddress,
                        UsbDeviceID = router.UsbDeviceID,
                        UsbDevicePath = router.UsbDevicePath
                    };

                    dbContext.Routers.Add(routerdbModel);
                    dbContext.SaveChanges();

                    // Add a new tunneling slot if there is a slot to connect
                    if(!String.IsNullOrEmpty(router.SlotToConnect))
                    {
                        // The new slot gets a fresh Guid and uses the SlotToConnect text as its
                        // individual address.
                        TunnelingSlot slotToConnect = new TunnelingSlot()
                        {
                            ID = Guid.NewGuid(),
                            IndividualAddress = routerdbModel.SlotToConnect
                        };
                        // The slot is written through a separate context, and its result is
                        // ignored. The router insert already succeeded, so this method still
                        // returns true if the slot insert fails.
                        AddTunnelingSlot(routerdbModel.ID, slotToConnect);
                    }
                }
                return true;
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
        }

        /// <summary>
        /// Deletes the router's tunneling slots and then the router, in one SaveChanges. An unknown
        /// ID gives a null model, and the access that follows throws into the catch, so the result
        /// is false.
        /// </summary>
        private static bool RemoveRouterFromDB(KnxInterface router)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    RouterDbModel routerdbModel = dbContext.Routers.Where(r => r.ID == router.ID).FirstOrDefault();

                    dbContext.TunnelingSlots.RemoveRange(routerdbModel.TunnelingSlots);
                    dbContext.Routers.Remove(routerdbModel);
                    dbContext.SaveChanges();
                }
                return true;
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
        }

        /// <summary>
        /// Treats null properties on router as "keep the stored value", while SlotToConnect is
        /// always overwritten, with null too. The two flags decide whether logging and app-start
        /// settings are copied. Returns false when no router has the ID.
        /// </summary>
        private static bool UpdateRouterInDB(KnxInterface router, bool UpdateLoggingConfiguration, bool UpdateAppStartConfiguration)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    RouterDbModel routerdbModel = dbContext.Routers.Where(r => r.ID == router.ID).FirstOrDefault();
                    if(routerdbModel != null)
                    {
                        routerdbModel.HardwareID = router.HardwareID ?? routerdbModel.HardwareID;
                        routerdbModel.ConnectionString = router.ConnectionString ?? routerdbModel.ConnectionString;
                        routerdbModel.Name = router.Name ?? routerdbModel.Name;
                        routerdbModel.UseNat = router.UseNat ?? routerdbModel.UseNat;
                        routerdbModel.LocalAddress = router.LocalAddress ?? routerdbModel.LocalAddress;
                        routerdbModel.IPPort = router.IPPort ?? routerdbModel.IPPort;
                        routerdbModel.IPAddress = router.IPAddress ?? routerdbModel.IPAddress;
                        // The normalisation also runs on the stored address when the incoming
                        // address is null, so an untouched address is still rewritten in standard
                        // form.
                        routerdbModel.IndividualAddress = Utility.standarizePhysicalAddress(router.IndividualAddress ?? routerdbModel.IndividualAddress);
                        routerdbModel.MulticastAddress = router.MulticastAddress ?? routerdbModel.MulticastAddress;
                        routerdbModel.ReconnectTimeout = router.ReconnectTimeout ?? routerdbModel.ReconnectTimeout;
                        // Unlike the other fields, there is no ?? fallback here: a null
                        // SlotToConnect clears the stored value.
                        routerdbModel.SlotToConnect = router.SlotToConnect;
                        // InterfaceType.None means "leave unchanged", because InterfaceType has
                        // no null state here.
                        if(router.InterfaceType != InterfaceType.None)
                        {
                            routerdbModel.InterfaceType = router.InterfaceType;
                        }
                        if(router.UsbDeviceID != null)
                        {
                            routerdbModel.UsbDeviceID = router.UsbDeviceID;
                        }
                        if (router.UsbDevicePath != null)
                        {
                            routerdbModel.UsbDevicePath = router.UsbDevicePath;
                        }
                        if (router.KeyRingName != null)
                        {
                            routerdbModel.KeyRingName = router.KeyRingName;
                        }
                        if (router.KeyRingPassword != null)
                        {
                            routerdbModel.DecryptedKeyRingPassphrase = router.KeyRingPassword;
                        }
                        if (router.SupportsSecure != null)
                        {
                            routerdbModel.SupportsSecure = router.SupportsSecure;
                        }
                        if (router.Passphrase != null)
                        {
                            routerdbModel.DecryptedPassphrase = router.Passphrase;
                        }
                        // LogAllCommunication is not nullable-merged, so it changes only when the
                        // caller sets this flag.
                        if(UpdateLoggingConfiguration)
                        {
                            routerdbModel.LogAllCommunication = router.LogAllCommunication;
                        }
                        if(UpdateAppStartConfiguration)
                        {
                            routerdbModel.ConnectOnAppStart = router.ConnectOnAppStart;
                        }
                        dbContext.SaveChanges();

                        // Passwords and passphrases are left out of this debug line.
                        ConsoleWrapper.WriteDebug(String.Format("Updated router in database ID: {0}, Name: {1}, ConnectionString: {2}, ConnectOnAppStart: {3}, InterfaceType: {4}, IPPort: {5}, IPAddress: {6}, HardwareID: {7}, IndividualAddress: {8}, SlotToConnect: {9}",
                            routerdbModel.ID,
                            routerdbModel.Name,
                            routerdbModel.ConnectionString ?? String.Empty,
                            routerdbModel.ConnectOnAppStart,
                            routerdbModel.InterfaceType,
                            routerdbModel.IPPort,
                            routerdbModel.IPAddress ?? String.Empty,
                            routerdbModel.HardwareID,
                            routerdbModel.IndividualAddress,
                            routerdbModel.SlotToConnect ?? String.Empty));
                        return true;
                    }
                }
                // Also reached when the router ID is not in the database.
                return false;
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error, null, true);
                return false;
            }
        }

        /// <summary>
        /// When no connection string is supplied, the string and passphrase come from
        /// Program.Falcon. The router is then stored, given queues, registered with Program.Falcon
        /// and added to Routers, in that order.
        /// </summary>
        internal static bool AddRouter(KnxInterface router)
        {
            if(router.ConnectionString == null)
            {
                var constructString = Program.Falcon.createConnectionString(router);
                router.ConnectionString = constructString.Item1;
                router.Passphrase = constructString.Item2;

                // Secure support is set only when a passphrase came back and the connector is of
                // type IpSecure. A null ConnectorInfo makes the comparison true, so SupportsSecure
                // is false in that case.
                if (String.IsNullOrEmpty(constructString.Item2) || (router?.ConnectorInfo?.ConnectorType != ConnectorInfoType.IpSecure))
                    router.SupportsSecure = false;
                else
                    router.SupportsSecure = true;
                
            }

            // Nothing after this runs if the database insert fails, so a failed insert leaves no
            // queues or Falcon entry behind.
            if (AddRouterToDB(router))
            {
                RouterTXQs.TryAdd(router.ID, new ConcurrentQueue<QueueMessages.ClientSendMessage>());
                RouterRXQs.TryAdd(router.ID, new ConcurrentQueue<QueueMessages.RouterQueueMessage>());
                // The result of tryAddRouter is ignored.
                Program.Falcon.tryAddRouter(router);

                // A duplicate ID in Routers returns false here, but the database row, queues and
                // Falcon registration made above remain in place.
                if (!AddRouterToList(router))
                {
                    ConsoleWrapper.WriteException(KnxConsole150.Properties.Resources.errRouterAddFailed);
                    return false;
                }
                return true;
            }
            return false;
        }

        private static bool AddRouterToList(KnxInterface router)
        {
            // Fails when Routers was never created by Start, or when a router with the same ID is
            // already listed.
            if (Routers != null &&
                    Routers.Find(a => a.ID == router.ID) == null)
            {
                Routers.Add(router);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs every in-memory removal even after one reports false, because &amp;= does not
        /// short-circuit. The result is true only if all of them succeed.
        /// </summary>
        internal static bool RemoveRouter(KnxInterface router)
        {
            bool remove = false;
            if (RemoveRouterFromDB(router))
            {
                ConcurrentQueue<QueueMessages.ClientSendMessage> routerTxQueue;
                remove = RouterTXQs.TryRemove(router.ID, out routerTxQueue);

                ConcurrentQueue<QueueMessages.RouterQueueMessage> routerRxQueue;
                remove &= RouterRXQs.TryRemove(router.ID, out routerRxQueue);

                // FirstOrDefault yields null for an unlisted ID. List.Remove(null) then returns
                // false without throwing.
                remove &= Routers.Remove(Routers.FirstOrDefault(a => a.ID == router.ID));
                // Program.Falcon is asked to drop the router last, after the database and queue
                // removals.
                remove &= Program.Falcon.tryRemoveRouter(router);
            }
            return remove;
        }

        /// <summary>
        /// Returns true even when no router has routerID, because SaveChanges runs with nothing to
        /// save.
        /// </summary>
        internal static bool RemoveTunnelingSlotsForRouter(Guid routerID)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    RouterDbModel routerdbModel = dbContext.Routers.Where(r => r.ID == routerID).FirstOrDefault();
                    if(routerdbModel != null)
                    {
                        dbContext.TunnelingSlots.RemoveRange(routerdbModel.TunnelingSlots);
                        // Removes the slot entities and also empties the navigation collection, so
                        // the tracked router holds no deleted slots when changes are saved.
                        routerdbModel.TunnelingSlots.Clear();
                    }
                    dbContext.SaveChanges();
                }
                return true;
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
        }

        /// <summary>
        /// Updates the database first, then patches the matching object in Routers with the same
        /// null-means-keep rule. Returns false when either step finds no router, even though the
        /// database may already be changed.
        /// </summary>
        internal static bool UpdateRouter(KnxInterface router, bool UpdateLoggingConfiguration = false, bool UpdateAppStartConfiguration = false)
        {
            bool status = false;
            if(UpdateRouterInDB(router, UpdateLoggingConfiguration, UpdateAppStartConfiguration))
            {
                KnxInterface routerobject = Routers.FirstOrDefault(a => a.ID == router.ID);
                if(routerobject != null)
                {
                    routerobject.Name = router.Name ?? routerobject.Name;
                    routerobject.ConnectionString = router.ConnectionString ?? routerobject.ConnectionString;
                    routerobject.Passphrase = router.Passphrase ?? routerobject.Passphrase;
                    routerobject.UseNat = router.UseNat ?? routerobject.UseNat;
                    routerobject.LocalAddress = router.LocalAddress ?? routerobject.LocalAddress;
                    routerobject.IPPort = router.IPPort ?? routerobject.IPPort;
                    routerobject.IPAddress = router.IPAddress ?? routerobject.IPAddress;
                    routerobject.IndividualAddress = router.IndividualAddress ?? routerobject.IndividualAddress;
                    // SlotToConnect and ConnectorInfo are replaced outright, null included, unlike
                    // the merged fields around them.
                    routerobject.SlotToConnect = router.SlotToConnect;
                    routerobject.ConnectorInfo = router.ConnectorInfo;
                    // Unset values leave these as they are, as in the database.
                    routerobject.SupportsSecure = router.SupportsSecure ?? routerobject.SupportsSecure;
                    routerobject.MulticastAddress = router.MulticastAddress ?? routerobject.MulticastAddress;
                    routerobject.UsbDeviceID = router.UsbDeviceID ?? routerobject.UsbDeviceID;
                    routerobject.UsbDevicePath = router.UsbDevicePath ?? routerobject.UsbDevicePath;
                    if (router.InterfaceType != InterfaceType.None)
                    {
                        routerobject.InterfaceType = router.InterfaceType;
                    }

                    if (UpdateLoggingConfiguration)
                    {
                        routerobject.LogAllCommunication = router.LogAllCommunication;
                    }
                    if (UpdateAppStartConfiguration)
                    {
                        routerobject.ConnectOnAppStart = router.ConnectOnAppStart;
                    }
                    // Program.Falcon receives the caller's router object, not the merged
                    // routerobject.
                    Program.Falcon.updateRouter(router);

                    status = true;
                }
                else
                {
                    // Reached when the database row was updated but Routers holds no object with
                    // this ID.
                    status = false;
                }
            }
            return status;
        }

        /// <summary>
        /// Links the client to each listed router that exists, on both sides of the many-to-many
        /// relation, and saves once. An unknown username makes First throw, which is caught and
        /// returns false.
        /// </summary>
        internal static bool SubscribeToRouters(string username, List<Guid> RoutersID)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    ClientDBModel user = dbContext.Clients.Where(m => m.Name.Equals(username)).First();
                    List<RouterDbModel> routersToSubscribe = new List<RouterDbModel>();

                    // Iterates a copy because unknown IDs are removed from the caller's list
                    // during the loop. The caller's list therefore holds only the subscribed IDs
                    // afterwards.
                    foreach (Guid routerID in RoutersID.ToList())
                    {
                        RouterDbModel router = dbContext.Routers.Where(m => m.ID.Equals(routerID)).FirstOrDefault();
                        if(router != null)
                        {
                            routersToSubscribe.Add(router);
                        }
                        else
                        {
                            ConsoleWrapper.WriteWarning(KnxConsole150.Properties.Resources.errSubscribeandRouterNotFound + routerID.ToString() + KnxConsole150.Properties.Resources.errSubscribeandClientNotFound, username);
                            // An unknown router is warned about and skipped, not treated as
                            // failure. The method can return true even if no router was found.
                            RoutersID.Remove(routerID);
                        }                        
                    }
                    foreach (RouterDbModel router in routersToSubscribe)
                    {
                        router.Clients.Add(user);
                        user.Routers.Add(router);
                    }
                    dbContext.SaveChanges();
                    return true;
                }
            }
            catch (Exception exc)
            {
                AddExceptionMessageToDB(Logging.getJsonForException(exc).ToString());
                ConsoleWrapper.WriteException(KnxConsole150.Properties.Resources.errSubscribeFailed + exc.Message, username);
                return false;
            }
        }

        /// <summary>
        /// Every router ID must exist. One unknown ID makes First throw before SaveChanges, so no
        /// subscription is removed and the result is false.
        /// </summary>
        internal static bool UnsubscribeToRouters(string username, List<Guid> RoutersID)
        {
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    ClientDBModel user = dbContext.Clients.Where(m => m.Name.Equals(username)).First<ClientDBModel>();
                    List<RouterDbModel> routersToUnSubscribe = new List<RouterDbModel>();

                    foreach (Guid routerID in RoutersID)
                    {
                        routersToUnSubscribe.Add(dbContext.Routers.Where(m => m.ID.Equals(routerID)).First<RouterDbModel>());
                    }
                    foreach (RouterDbModel router in routersToUnSubscribe)
                    {
                        router.Clients.Remove(user);
                        // Both sides of the relation are detached before the single save, matching
                        // how SubscribeToRouters adds them.
                        user.Routers.Remove(router);
                    }
                    dbContext.SaveChanges();
                    return true;
                }
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
                return false;
            }
        }

        /// <summary>
        /// Returns only the ID and Name of each subscribed router. On any failure, including an
        /// unknown username, it returns null rather than an empty list.
        /// </summary>
        internal static List<KnxInterface> GetSubscriptions(string username)
        {
            List<KnxInterface> subscribedRouters = null;
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    ClientDBModel user = dbContext.Clients.Where(m => m.Name.Equals(username)).First<ClientDBModel>();

                    subscribedRouters = new List<KnxInterface>();

                    foreach (RouterDbModel subscribedRouter in user.Routers)
                    {
                        subscribedRouters.Add(new KnxInterface
                        {
                            ID = subscribedRouter.ID,
                            Name = subscribedRouter.Name
                        });
                    }
                }
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
            }
            return subscribedRouters;
        }
        /// <summary>
        /// Overload keyed by router ID that returns subscriber names. It is null on failure or an
        /// unknown router, and an empty list when the router has no subscribers.
        /// </summary>
        internal static List<string> GetSubscriptions(Guid RouterID)
        {
            List<string> subscribedClients = null;
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    RouterDbModel subscribedRouter = dbContext.Routers.Where(m => m.ID.Equals(RouterID)).First<RouterDbModel>();
                    subscribedClients = new List<string>();
                    foreach (ClientDBModel subscribedClient in subscribedRouter.Clients)
                    {
                        subscribedClients.Add(subscribedClient.Name);
                    }                    
                }
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
            }
            return subscribedClients;
        }

        /// <summary>
        /// Copies only ID and IndividualAddress; Status is not filled in. An unknown ID makes First
        /// throw, and the method returns null.
        /// </summary>
        internal static TunnelingSlot GetTunnelingSlot(Guid ID)
        {
            TunnelingSlot TunnelingSlot = null;
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    TunnelingSlotDbModel tunnelingSlotDbModel = dbContext.TunnelingSlots.Where(m => m.ID.Equals(ID)).First<TunnelingSlotDbModel>();
                    
                    // The field assignment is the method's only result. Code after this point that
                    // threw would still have it set to this slot.
                    TunnelingSlot  = new TunnelingSlot()
                    {
                        ID = tunnelingSlotDbModel.ID,
                        IndividualAddress = tunnelingSlotDbModel.IndividualAddress,
                    };
                }
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
            }
            return TunnelingSlot;
        }

        /// <summary>
        /// Returns one page of log rows plus, through TotalRecord, the count of all rows matching
        /// the filter. On failure it returns null, and TotalRecord keeps whatever was set before
        /// the exception.
        /// </summary>
        internal static List<Log> GetLogs(int Start, int Length, string SearchValue, out int TotalRecord)
        {
            IEnumerable<LogDBModel> logs = null;

            List<Log> RetrievedLogs = null;
            TotalRecord = 0;
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {

                    // A blank or whitespace search returns all rows unfiltered.
                    if (String.IsNullOrWhiteSpace(SearchValue))
                    {
                        logs = dbContext.Logs;
                    }
                    else
                    {
                        // The search is case-insensitive by lowering both sides. It matches a
                        // substring of the ID text, the type, the payload or the time's string
                        // form.
                        SearchValue = SearchValue.ToLower();
                        logs = dbContext.Logs
                           .Where(
                            log => 
                            (   (log.MessageID != null && log.MessageID.ToString().ToLower().Contains(SearchValue)) ||
                                ( log.MessageType != null && log.MessageType.ToLower().Contains(SearchValue) ) ||
                                ( log.Payload != null && log.Payload.ToLower().Contains(SearchValue) ) ||
                                ( log.Time != null && log.Time.ToString().ToLower().Contains(SearchValue) )
                            ));
                    }

                    // Counts the filtered set before paging, so for example 250 matches with Start
                    // 200 and Length 100 give TotalRecord 250 and a page of 50 rows.
                    TotalRecord = logs.Count();
                    // No ordering is applied before Skip and Take, so the page follows the order
                    // the query returns.
                    List<LogDBModel> pageOfLogs = logs.Skip(Start).Take(Length).ToList();

                    RetrievedLogs = new List<Log>();

                    foreach (LogDBModel log in pageOfLogs)
                    {
                        RetrievedLogs.Add(new Log
                        {
                            MessageID = log.MessageID,
                            MessageType = log.MessageType,
                            Time = log.Time,
                            Source = log.Source,
                            Payload = log.Payload
                        });
                    }
                }
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
            }

            return RetrievedLogs;
        }
        /// <summary>
        /// Returns -1 when the count fails, which lets callers tell a failed read from an empty
        /// table.
        /// </summary>
        internal static int GetLogCount()
        {
            int count = -1;
            try
            {
                using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
                {
                    count = dbContext.Logs.Count();
                }
            }
            catch (Exception exc)
            {
                string error = Logging.getJsonForException(exc).ToString();
                AddExceptionMessageToDB(error);
                ConsoleWrapper.WriteException(error);
            }
            return count;
        }

        // Returns true if it is connected to the db
        internal static bool CheckDatabaseConnection(int numOfFailedAttempts, int retryDelay = 1000)
        {
            // Runs a trivial query to force a connection. For the SqlState codes checked below, it
            // retries by recursion after a delay. Starting from 1, calls 1 to 10 each retry, and
            // the eleventh failure returns false: eleven attempts in all.
            bool connection = false;

            using (ClientRouterDBContext dbContext = new ClientRouterDBContext())
            {
                var connectionstring = Microsoft.EntityFrameworkCore.RelationalDatabaseFacadeExtensions.GetDbConnection(dbContext.Database);

                try
                {
                    // Any row or none counts as success; only an exception marks the connection as
                    // failed.
                    var temp = dbContext.Clients.FirstOrDefault();

                    connection = true;
                }
                catch (System.InvalidOperationException ex)
                {
                    ConsoleWrapper.WriteDebug("Check if the DB exists");
                    // Only an InvalidOperationException that wraps another
                    // InvalidOperationException, which in turn wraps an NpgsqlException with the
                    // checked state, is retried. Any other InvalidOperationException returns false
                    // without a log entry.
                    if (ex.InnerException != null && ex.InnerException is System.InvalidOperationException)
                    {
                        ConsoleWrapper.WriteDebug("Check if the DB exists, then Inner Exception");
                        if (ex.InnerException.InnerException != null && ex.InnerException.InnerException is Npgsql.NpgsqlException)
                        {
                            ConsoleWrapper.WriteDebug("Check if the DB exists, then Inner Exception!");
                            if  ((ex.InnerException.InnerException as Npgsql.NpgsqlException).SqlState.ToLower() == "3d000")
                            {
                                    ConsoleWrapper.WriteDebug("Need to create DB");
                                if (numOfFailedAttempts <= 10)
                                    {
                                        ConsoleWrapper.WriteDebug("Reconnecting to the database...");
                                        Thread.Sleep(retryDelay);
                                        numOfFailedAttempts++;
                                        // The nested call leaves out retryDelay, so only the first
                                        // wait uses a caller-supplied delay; later ones use the
                                        // 1000 ms default.
                                        connection = CheckDatabaseConnection(numOfFailedAttempts);
                                    }
                                    else
                                    {
                                        ConsoleWrapper.WriteDebug("Database could not be created.. ");
                                        connection = false;
                                    }
                            }
                        }
                    }
                }
                catch (Npgsql.NpgsqlException npgsqlEx)
                {
                    // A direct NpgsqlException is retried only for these two SqlState values. Any
                    // other state falls through with connection still false.
                    if (npgsqlEx.SqlState.ToLower() == "3d000")
                    {
                        if (numOfFailedAttempts <= 10)
                        {
                            ConsoleWrapper.WriteDebug("Reconnecting to the database...");
                            Thread.Sleep(retryDelay);
                            numOfFailedAttempts++;
                            connection = CheckDatabaseConnection(numOfFailedAttempts);
                        }
                        else
                        {
                            connection = false;
                        }
                    }
                    else if (npgsqlEx.SqlState.ToLower() == "08006")
                    {
                        if (numOfFailedAttempts <= 10)
                        {
                            ConsoleWrapper.WriteDebug("Reconnecting to the database...");
                            Thread.Sleep(retryDelay);
                            numOfFailedAttempts++;
                            connection = CheckDatabaseConnection(numOfFailedAttempts);
                        }
                        else
                        {
                            connection = false;
                        }
                    }
                    // Logged at every level of the recursion after the nested result is known, so
                    // a connection that succeeded on a retry still leaves an error line from each
                    // failed level.
                    ConsoleWrapper.WriteException("Database  Error:" + Logging.getJsonForException(npgsqlEx).ToString());
                }
                catch (Exception exp)
                {
                    // Any other exception type is logged and yields false without a retry.
                    ConsoleWrapper.WriteException("Database  Error:" + Logging.getJsonForException(exp).ToString());
                }
            }
            return connection;
        }
    }
}
