/*
 * Keeps a static table of KnxRouter objects keyed by interface Guid and connects them to the
 * Falcon SDK. Start builds that table from the stored interface records, connects the ones flagged
 * for start-up and registers their reconnect timeouts, and only then launches the transmit thread
 * and the reconnector. Connector parameters come from a stored connection string, from the
 * interface fields, or from a ConnectorInfo, and can be turned back into connection strings for
 * storage. Telegrams raised by each router are put under a lock into that router's receive queue
 * and logged to the database. Discovery runs the IP and USB searches in parallel, and a one-minute
 * poll keeps rediscovering the known IP interfaces until Dispose cancels the shared token.
 */
using Knx.Bus.Common;
using Knx.Bus.Common.Configuration;
using Knx.Bus.Common.KnxIp;
using Knx.Bus.Common.Utils;
using Knx.Falcon.Sdk;
using Knx150ClientApi;
using Knx150ClientApi.FalconModels;
using Knx150ClientApi.FalconModels.ConnectorInfo;
using Knx150ClientApi.Models;
using KnxConsole150.Helper;
using KnxConsole150.Properties;
using KnxConsole150.Queue_Management;
using static KnxConsole150.Queue_Management.QueueMessages;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace KnxConsole150.Falcon_Handler
{
    /// <summary>
    /// Implementiert die Schnittstelle zum Falcon SDK.
    /// Verwaltet die KnxRouter und startet den TXQToRouterThread
    /// </summary>
    class FalconHandler : IDisposable
    {
        /// <summary>
        /// Static, so it is shared by every instance and by the static CheckConnection(Guid).
        /// discoverRouters replaces it with a new dictionary, so it stays null until Start has run.
        /// </summary>
        internal static Dictionary<Guid, KnxRouter> routers;
        /// <summary>
        /// Serialises MessageReceivedToQueue for all routers, because each router raises its own
        /// receive events.
        /// </summary>
        private object routerLock = new object();
        private Thread routerThread;
        private InterfaceReconnector interfaceReconnecter;
        /// <summary>
        /// One token source for the whole handler. Start passes its token to the reconnector,
        /// pollIpInterfaces waits on it, and Dispose cancels it.
        /// </summary>
        private System.Threading.CancellationTokenSource cts;
        /// <summary>
        /// Konstruktor
        /// </summary>
        internal FalconHandler()
        {
            interfaceReconnecter = new InterfaceReconnector();
            cts = new System.Threading.CancellationTokenSource();
        }

        /// <summary>
        /// discoverRouters always returns true, so the transmit thread and the reconnector are
        /// always started. They are started only after the router table has been built.
        /// </summary>
        internal bool Start(List<KnxInterface> routers)
        {
            bool result = discoverRouters(routers);
            if (result)
            {
                // The thread is created with default settings, so it is a foreground thread
                // running the static TXQToRouterThread.TXQToRouter.
                routerThread = new Thread(TXQToRouterThread.TXQToRouter);
                routerThread.Start();
                interfaceReconnecter.Start(cts.Token);
            }
            return result;
        }

        /// <summary>
        /// Sorgt dafür dass alle benutzen Objekte gelöscht werden können
        /// und trennt alle KnxRouter
        /// </summary>
        public void Dispose()
        {
            // Cancelling comes before the disconnects, so the reconnector and the poll loop are
            // signalled to stop before their routers are taken down.
            cts.Cancel();
            foreach (KnxRouter router in routers.Values)
            {
                router.Disconnect();
            }
        }

        /// <summary>
        /// Builds a new table each time, so routers held from an earlier call are dropped from it
        /// without being disconnected. The loop runs over a copy of the list, so changes made to
        /// connections during the loop cannot break the enumeration. An interface whose parameters
        /// cannot be built is simply skipped.
        /// </summary>
        private bool discoverRouters(List<KnxInterface> connections)
        {
            routers = new Dictionary<Guid, KnxRouter>();

            foreach (KnxInterface ki in new List<KnxInterface>(connections))
            {

                if (tryAddRouter(ki))
                {
                    // Only interfaces flagged for start-up are connected, and their sequence
                    // counter is loaded before Connect.
                    if (ki.ConnectOnAppStart == true)
                    {
                        routers[ki.ID].LoadSequenceCounter();
                        routers[ki.ID].Connect();
                        // With a timeout above zero, any existing registration is removed first,
                        // so registering again replaces the timeout instead of adding a second
                        // entry. A null or zero timeout leaves the reconnector untouched.
                        if (ki.ReconnectTimeout != null && ki.ReconnectTimeout > 0)
                        {
                            if (interfaceReconnecter.IsInterfaceRegistered(ki.ID))
                            {
                                interfaceReconnecter.RemoveInterface(ki.ID);
                            }
                            interfaceReconnecter.AddInterface(routers[ki.ID], (int)(ki.ReconnectTimeout));
                        }
                    }
                    // Security data is loaded for every added interface that has both a keyring
                    // name and a password, whether it was connected or not. The name is passed as
                    // it stands here, while createConnectorParameters combines KeyRingName with
                    // KeyRingFolderPath.
                    if (ki.KeyRingName != null && ki.KeyRingPassword != null)
                    {
                        routers[ki.ID].LoadSecurityData(ki.KeyRingName, Utility.ToSecureString(ki.KeyRingPassword));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Speicher alle vorhandenen Counter ab
        /// </summary>
        internal void saveAllCounter()
        {
            // The null check lets this run before Start has built the table.
            if (routers != null)
            {
                foreach (KnxRouter router in routers.Values)
                {
                    router.SaveSequenceCounter();
                }
            }
        }
        #region Interface Management
        /// <summary>
        /// Uses two try blocks. The inner one catches parsing failures, so they lead to the else
        /// branch and remove the interface from QueueManagement. The outer one catches failures
        /// while adding. For example, Dictionary.Add throws on an ID that is already in the table;
        /// that is logged and returns false, but the interface is not removed.
        /// </summary>
        internal bool tryAddRouter(KnxInterface router)
        {
            bool ret = false;
            try
            {
                ConnectorParameters cp = null;
                try
                {
                    cp = parseConnectionString(router);
                }
                catch (Exception ex)
                {
                    QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString());
                    ConsoleWrapper.WriteException("TryAddRouter: Something went wrong while trying to connect the Interface: " + router.Name + ". " + ex.Message);
                }

                if (cp != null)
                {
                    routers.Add(router.ID, new KnxRouter(router.Name, router.ID, cp, router.HardwareID));
                    // Every router added here feeds its received telegrams into
                    // MessageReceivedToQueue.
                    routers[router.ID].OnMessageReceive += new MessageReceivedHandler(MessageReceivedToQueue);
                    ret = true;
                }
                else
                {
                    // An interface with an empty connection string, or one that failed to parse,
                    // is dropped from QueueManagement.
                    QueueManagement.RemoveRouter(router);
                }
            }
            catch (Exception ex)
            {
                QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString());
                ConsoleWrapper.WriteException("TryAddRouter: Something went wrong while trying to connect the Interface: " + router.Name + ". " + ex.Message);
            }
            return ret;
        }

        /// <summary>
        /// Returns true when there is nothing to remove (no table yet, or an unknown ID). It
        /// returns false only when Disconnect or Remove throws. Because Disconnect comes first, a
        /// throwing Disconnect leaves the router in the table. The reconnector registration is not
        /// touched here.
        /// </summary>
        internal bool tryRemoveRouter(KnxInterface router)
        {
            bool ret = false;
            if (routers != null && routers.ContainsKey(router.ID))
            {
                try
                {
                    routers[router.ID].Disconnect();
                    routers.Remove(router.ID);
                    ret = true;
                }
                catch (Exception ex)
                {
                    var json = Logging.getJsonForException(ex);
                    QueueManagement.AddExceptionMessageToDB(json.ToString());
                    ConsoleWrapper.WriteException(json.ToString());
                }
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// An unknown ID makes the indexer throw KeyNotFoundException, which is caught and returns
        /// false. The connection strings are compared so that Update runs only when the parameters
        /// really changed. If parsing gives null (empty string), the current parameters stay as
        /// they are.
        /// </summary>
        internal bool updateRouter(KnxInterface router)
        {
            bool ret = false;

            try
            {
                KnxRouter knxRouter = routers[router.ID];
                knxRouter.FriendlyName = router.Name;
                var cp = parseConnectionString(router);
                if (cp != null)
                {
                    if (knxRouter.ConnectorParameters.ToConnectionString() != cp.ToConnectionString())
                    {
                        knxRouter.Update(cp);
                    }
                }
                // Reconnect handling has three cases: a timeout above zero re-registers with the
                // new value, zero unregisters, and null leaves the registration as it was.
                if (router.ReconnectTimeout != null && router.ReconnectTimeout > 0)
                {
                    if (interfaceReconnecter.IsInterfaceRegistered(router.ID))
                    {
                        interfaceReconnecter.RemoveInterface(router.ID);
                    }
                    interfaceReconnecter.AddInterface(knxRouter, (int)router.ReconnectTimeout);
                }
                else if (router.ReconnectTimeout != null && router.ReconnectTimeout == 0)
                {
                    if (interfaceReconnecter.IsInterfaceRegistered(router.ID))
                    {
                        interfaceReconnecter.RemoveInterface(router.ID);
                    }
                }
                ret = true;
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Here the keyring path is used exactly as given, not combined with the keyring folder. A
        /// missing file throws, is logged and returns false. If the path or the password is null,
        /// nothing is loaded and the method still returns true.
        /// </summary>
        internal bool updateGroupAddressSecurity(Guid connectionId, string keyringPath, string keyringPassword)
        {
            try
            {
                KnxRouter knxRouter;
                knxRouter = routers[connectionId];
                if (keyringPath != null && keyringPassword != null)
                {
                    if (!File.Exists(keyringPath))
                    {
                        throw new FileNotFoundException("Keyring not found at " + keyringPath + ". Was Keyring moved?");
                    }
                    knxRouter.LoadSecurityData(keyringPath, Utility.ToSecureString(keyringPassword));
                }
                return true;
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the connection string of the newly applied parameters, or null on any failure. A
        /// secure ConnectorInfo with a passphrase builds secure tunneling parameters from the
        /// keyring named in the info. A plain IpConnectorInfo rebuilds the parameters from the
        /// interface's database record.
        /// </summary>
        internal string updateConnectionParameterForRouter(Guid connectionId, ConnectorInfo connectorInfo, string passphraseForKeyring = null)
        {
            string connectionString = null;
            try
            {
                ConnectorParameters cp = null;
                KnxRouter router = routers[connectionId];
                // The dictionary indexer throws for an unknown ID instead of returning null, so an
                // unknown connectionId ends in the catch and returns null.
                if (router != null)
                {
                    if (connectorInfo is IpSecureConnectorInfo && passphraseForKeyring != null)
                    {
                        cp = createConnectorParameters(connectionId, connectorInfo);
                    }
                    else if (connectorInfo is IpConnectorInfo)
                    {
                        cp = createConnectorParameters(connectionId);
                        // Slot handling applies only when the rebuilt parameters are tunneling.
                        // With no slot, any free individual address may be used. With a slot, the
                        // tunnel asks for that slot's address.
                        if ((connectorInfo as IpConnectorInfo).SlotToConnect == null)
                        {
                            if (cp is KnxIpTunnelingConnectorParameters)
                            {
                                (cp as KnxIpTunnelingConnectorParameters).FallbackToAnyIndividualAddress = true;
                            }
                        }
                        else
                        {
                            if (cp is KnxIpTunnelingConnectorParameters)
                            {
                                (cp as KnxIpTunnelingConnectorParameters).IndividualAddress = (IndividualAddress)((connectorInfo as IpConnectorInfo).SlotToConnect.IndividualAddress);
                            }
                        }
                    }

                }
                if (cp != null)
                {
                    // The router gets the new parameters before the string is built, so if
                    // ToConnectionString throws, the router is already updated but null is
                    // returned.
                    router.Update(cp);
                    // When a passphrase was given, the string is created with the passphrase
                    // overload, matching how parseConnectionString reads it back.
                    if (passphraseForKeyring == null)
                    {
                        connectionString = cp.ToConnectionString();
                    }
                    else
                    {
                        connectionString = cp.ToConnectionString(Utility.ToSecureString(passphraseForKeyring));
                    }
                }
                else
                {
                    ConsoleWrapper.WriteException("Configuration not found. Cannot connect.", connectionId);
                }
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
            }
            return connectionString;
        }

        /// <summary>
        /// Connects only when the router is not already connected. An already connected router
        /// returns false with a null message. The reconnector registration uses the in-memory
        /// QueueManagement.Routers record and happens whatever Connect returned. For an unknown ID,
        /// the message is the one from KeyNotFoundException.
        /// </summary>
        internal bool connectRouter(Guid connectionId, out string exceptionMessage)
        {
            exceptionMessage = null;
            bool ret = false;
            try
            {
                if (!routers[connectionId].IsConnected())
                {
                    ret = routers[connectionId].Connect();
                    KnxInterface knxInterface = QueueManagement.Routers.Where(r => r.ID == connectionId).FirstOrDefault();
                    if (knxInterface != null && knxInterface.ReconnectTimeout != null && knxInterface.ReconnectTimeout > 0 && !interfaceReconnecter.IsInterfaceRegistered(connectionId))
                    {
                        interfaceReconnecter.AddInterface(routers[connectionId], (int)knxInterface.ReconnectTimeout);
                    }
                }
            }
            catch (Exception ex)
            {
                QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString());
                exceptionMessage = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// The result is Disconnect's return value, or false if the router was not connected. The
        /// reconnector registration is removed either way. Unlike the other methods, this one
        /// passes the router object, not its ID, to RemoveInterface.
        /// </summary>
        internal bool disconnectRouter(Guid connectionId)
        {
            bool ret = false;
            try
            {
                if (routers[connectionId].IsConnected())
                {
                    ret = routers[connectionId].Disconnect();
                }
                if (interfaceReconnecter.IsInterfaceRegistered(connectionId))
                {
                    interfaceReconnecter.RemoveInterface(routers[connectionId]);
                }
            }
            catch (Exception ex)
            {
                QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString());
            }
            return ret;
        }

        /// <summary>
        /// Erstellt anhand des ConnectionStrings in knxInterface die ConnectorParameters
        /// </summary>
        /// <param name="knxInterface">Verbindungsinformation</param>
        /// <returns>Wenn ein ConnectionString vorhanden war die ConnectorParameters, ansonsten null</returns>
        private ConnectorParameters parseConnectionString(KnxInterface knxInterface)
        {
            // Uses the passphrase overload when a passphrase is stored and the plain overload
            // otherwise. A null interface or an empty connection string gives null.
            ConsoleWrapper.WriteDebug("Creating Connection Paramters with CString: " + knxInterface?.ConnectionString + ".");
            ConnectorParameters cp = null;
            if (!string.IsNullOrEmpty(knxInterface?.ConnectionString) && knxInterface?.Passphrase != null)
            {
                cp = ConnectorParameters.FromConnectionString(knxInterface.ConnectionString, Utility.ToSecureString(knxInterface.Passphrase));
            }
            else if (!string.IsNullOrEmpty(knxInterface?.ConnectionString))
            {
                cp = ConnectorParameters.FromConnectionString(knxInterface.ConnectionString);
            }
            // Every tunneling result parsed here may fall back to any free individual address
            // instead of requiring a fixed one.
            if (cp != null && cp is KnxIpTunnelingConnectorParameters)
            { //its a tunneling connection
                (cp as KnxIpTunnelingConnectorParameters).FallbackToAnyIndividualAddress = true;
            }
            return cp;
        }

        /// <summary>
        /// Reads the record from the database, not from the in-memory list. An unknown ID passes
        /// null on, which makes the next overload fail inside its try block and return null.
        /// </summary>
        private ConnectorParameters createConnectorParameters(Guid connectionId)
        {
            KnxInterface knxInterface = QueueManagement.GetRoutersFromDB().Where(r => r.ID == connectionId).FirstOrDefault();
            return createConnectorParameters(knxInterface);
        }
        /// <summary>
        /// The secure variants are chosen only when KeyRingName is non-empty. For example, a Router
        /// with KeyRingName "" gets plain routing parameters. An IpSecure interface without a
        /// keyring matches no branch and yields null. The nullable IPPort and UseNat casts throw
        /// when they are null, and that is caught and returns null. In both secure branches,
        /// SlotToConnect takes precedence over IndividualAddress.
        /// </summary>
        private ConnectorParameters createConnectorParameters(KnxInterface router)
        {
            ConnectorParameters cp = null;
            try
            {
                cp = null;
                if (router.InterfaceType == InterfaceType.IpSecure && router.KeyRingName != null && router.KeyRingName != string.Empty)
                {
                    cp = new KnxIpSecureTunnelingConnectorParameters(router.IPAddress, (ushort)router.IPPort, (bool)router.UseNat);
                    if (router.SlotToConnect != null)
                    {
                        (cp as KnxIpSecureTunnelingConnectorParameters).IndividualAddress = router.SlotToConnect;
                    }
                    else
                    {
                        (cp as KnxIpSecureTunnelingConnectorParameters).IndividualAddress = router.IndividualAddress;
                    }
                    (cp as KnxIpSecureTunnelingConnectorParameters).LoadSecurityData(Path.Combine(Settings.Default.KeyRingFolderPath, router.KeyRingName), Utility.ToSecureString(router.KeyRingPassword));
                }
                else if (router.InterfaceType == InterfaceType.Tunnel)
                {
                    cp = new KnxIpTunnelingConnectorParameters(router.IPAddress, (ushort)router.IPPort, (bool)router.UseNat);
                    if (router.SlotToConnect != null)
                    {
                        (cp as KnxIpTunnelingConnectorParameters).IndividualAddress = router.SlotToConnect;
                        var connectionString = cp.ToConnectionString();
                    }
                }
                else if (router.InterfaceType == InterfaceType.Router && router.KeyRingName != null && router.KeyRingName != string.Empty)
                {
                    cp = new KnxIpSecureRoutingConnectorParameters(router.MulticastAddress, router.IndividualAddress, null);
                    if (router.SlotToConnect != null)
                    {
                        (cp as KnxIpSecureRoutingConnectorParameters).KnxAddress = router.SlotToConnect;
                    }
                    else
                    {
                        (cp as KnxIpSecureRoutingConnectorParameters).KnxAddress = router.IndividualAddress;
                    }
                    (cp as KnxIpSecureRoutingConnectorParameters).LoadSecurityData(Path.Combine(Settings.Default.KeyRingFolderPath, router.KeyRingName), Utility.ToSecureString(router.KeyRingPassword));
                }
                else if (router.InterfaceType == InterfaceType.Router)
                {
                    cp = new KnxIpRoutingConnectorParameters(router.MulticastAddress, router.IndividualAddress, null);
                }
                else if (router.InterfaceType == InterfaceType.USB)
                {
                    // A USB interface is identified only by its stored device ID and device path.
                    var usbDeviceInfo = new KnxUsbDeviceInfo();
                    usbDeviceInfo.DeviceId = router.UsbDeviceID;
                    usbDeviceInfo.DevicePath = router.UsbDevicePath;
                    cp = new UsbConnectorParameters(usbDeviceInfo);
                }
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
                cp = null;
            }
            return cp;
        }

        /// <summary>
        /// Create the ConnectionString (and for secure connections a random Keyring Password) from a given KnxInterface.
        /// </summary>
        /// <param name="router">KnxInterface</param>
        /// <returns>Tuple: (string cs, string password)</returns>
        internal (string, string) createConnectionString(KnxInterface router)
        {
            string cs = null;
            string passphrase = null;
            try
            {
                var cp = createConnectorParameters(router);
                if (cp.IsSecure)
                {
                    passphrase = Utility.generateRandomString(30);
                    cs = cp?.ToConnectionString(Utility.ToSecureString(passphrase));
                }
                else
                {
                    cs = cp?.ToConnectionString();
                }
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
                cs = null;
                passphrase = null;
            }
            return (cs, passphrase);
        }

        /// <summary>
        /// Verwendet die ConnectorInfo um einen neuen ConnectorParameter zu erstellen
        /// </summary>
        /// <param name="id"></param>
        /// <param name="connectorInfo"></param>
        /// <returns>Wenn erfolgreich die neuen ConnectorParameter, ansonsten null</returns>
        private ConnectorParameters createConnectorParameters(Guid id, ConnectorInfo connectorInfo)
        {
            ConnectorParameters cp = null;
            KnxInterface knxInterface = QueueManagement.GetRoutersFromDB().Find(i => i.ID == id);
            if (knxInterface != null)
            {
                if (knxInterface.UseNat != null && knxInterface.IPPort != null && knxInterface.IPAddress != null)
                {
                    cp = createSecureConnectorParameters(knxInterface, connectorInfo, knxInterface.IPAddress, (ushort)knxInterface.IPPort, (bool)knxInterface.UseNat);
                }
                else
                {
                    ConsoleWrapper.WriteWarning(string.Format("ConnectorParameters could not be created. Wrong data in database {0} {1}.", id, knxInterface.Name), id);
                }
            }
            else
            {
                ConsoleWrapper.WriteWarning(string.Format("ConnectorParameters could not be created. Interface with ID {0} not found.", id), id);
            }

            return cp;
        }

        /// <summary>
        /// Überprüft die ConnectorInfo um zu ermitteln ob ein Secure Interface genutzt werden soll, ist dies der Fall
        /// und existiert der Keyring, so wird ein SecureTunnelingParameter erzeugt
        /// </summary>
        /// <param name="knxInterface"></param>
        /// <param name="connectorInfo"></param>
        /// <param name="apiEndPointAddress"></param>
        /// <param name="apiEndPointPort"></param>
        /// <param name="useNat"></param>
        /// <returns></returns>
        private ConnectorParameters createSecureConnectorParameters(KnxInterface knxInterface, ConnectorInfo connectorInfo, string apiEndPointAddress, ushort apiEndPointPort, bool useNat)
        {
            // The keyring file comes from the info's KeyRingName inside the configured keyring
            // folder, not from the interface record. If TunnelingSlot is missing, the interface's
            // own individual address is used with a warning, and building the parameters still
            // continues.
            ConnectorParameters connParameter = null;
            if (connectorInfo is IpSecureConnectorInfo)
            {
                IpSecureConnectorInfo ipSecureConnectorInfo = (IpSecureConnectorInfo)connectorInfo;
                string keyPath = Path.Combine(Settings.Default.KeyRingFolderPath, ipSecureConnectorInfo.KeyRingName);
                if (File.Exists(keyPath))
                {
                    KnxIpSecureTunnelingConnectorParameters secureParameters = new KnxIpSecureTunnelingConnectorParameters(apiEndPointAddress, apiEndPointPort, useNat);

                    if (ipSecureConnectorInfo.TunnelingSlot != null)
                    {
                        secureParameters.IndividualAddress = (IndividualAddress)ipSecureConnectorInfo.TunnelingSlot.IndividualAddress;
                    }
                    else
                    {
                        secureParameters.IndividualAddress = (IndividualAddress)knxInterface.IndividualAddress;
                        ConsoleWrapper.WriteWarning(string.Format("No Individual Address given in Connection{0}, Connection could not established.", knxInterface.ID), knxInterface.ID);
                    }
                    if (secureParameters.LoadSecurityData(keyPath, Utility.ToSecureString(ipSecureConnectorInfo.KeyRingPassword)))
                    {
                        connParameter = secureParameters;
                    }
                    else
                    {
                        // No plain tunnel in place of the secure one: without its keyring the
                        // interface gets no parameters, as when the keyring file is missing.
                        ConsoleWrapper.WriteWarning("Interface is secure but Keyring was not loaded. Connection could not be established.");
                    }
                }
                else
                {
                    ConsoleWrapper.WriteWarning("Keyring is not existing at " + Settings.Default.KeyRingFolderPath, knxInterface.ID);
                }
            }
            return connParameter;
        }

        /// <summary>
        /// Fuegt die von Falcon gesendeten Nachrichten in die ReceivedQueue ein.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        internal void MessageReceivedToQueue(object sender, FromRouterMessageModel message)
        {
            // Only events from KnxRouter senders whose Guid has a receive queue are handled.
            // Everything else is silently dropped.
            if (sender is KnxRouter)
            {
                KnxRouter router = sender as KnxRouter;

                lock (routerLock)
                {
                    if (QueueManagement.RouterRXQs.Keys.Contains(router.Guid))
                    {
                        RouterQueueMessage queueMessage = new RouterQueueMessage();
                        queueMessage.Message = message;
                        // A new MessageID is created for each telegram and the same ID is written
                        // to the database row, so the queue entry and the stored row can be
                        // matched. The timestamp is in UTC.
                        queueMessage.MessageID = Guid.NewGuid();
                        queueMessage.Time = DateTime.UtcNow;
                        QueueManagement.RouterRXQs[router.Guid].Enqueue(queueMessage);


                        // The message is serialised and logged only after it has been enqueued.
                        JObject json = JObject.FromObject(message);
                        string sourceInterface = router.FriendlyName;
                        // For tunneling parameters, the source label is the friendly name followed
                        // by "(IP: address;Port: port)". For other connection types it is just the
                        // friendly name.
                        if (router.ConnectorParameters is KnxIpTunnelingConnectorParameters)
                        {
                            var tunnelingParameters = router.ConnectorParameters as KnxIpTunnelingConnectorParameters;
                            sourceInterface += "(IP: " + tunnelingParameters.IpAddress + ";Port: " + tunnelingParameters.IpPort + ")";
                        }
                        QueueManagement.AddMessageToDB(json.ToString(), MessageTypes.ReceiveFromRouter, queueMessage.MessageID, sourceInterface, router.Guid.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// returns KnxInterfaces found in local network
        /// </summary>
        /// <param name="del">Callback to update job state</param>
        /// <returns></returns>
        internal List<KnxInterface> Discovery(Action<List<KnxInterface>> del)
        {
            // Results from both searches are gathered in one list. The USB search and the IP
            // search each run on their own pool task.
            List<KnxInterface> kis = new List<KnxInterface>();
            // Both searches run in parallel, each bounded by 10 seconds, so the whole discovery
            // takes about 10 seconds rather than 20.
            // A search that failed gives null and adds nothing; the list is shared by both tasks.
            void addFound(List<KnxInterface> found)
            {
                lock (kis)
                {
                    kis.AddRange(found ?? new List<KnxInterface>());
                }
            }
            var ipTask = Task.Run(() =>
            {
                addFound(IpDiscovery(del));
            });

            var usbTask = Task.Run(() =>
            {
                addFound(UsbDiscovery(del));
            });
            // Blocks the calling thread until both searches have finished. Each search catches its
            // own exceptions, so a failure in one does not lose the other's results.
            Task.WaitAll(ipTask, usbTask);

            return kis;
        }

        /// <summary>
        /// Blocks in EndGetAvailableInterfaces until the USB enumeration ends, for at most the
        /// 10-second limit. The progress callback is empty, so the results come only from the End
        /// call. Any failure is logged and returns null.
        /// </summary>
        internal List<KnxInterface> UsbDiscovery(Action<List<KnxInterface>> del)
        {
            List<KnxInterface> kis = new List<KnxInterface>();
            try
            {
                KnxDiscovery discovery = new KnxDiscovery();
                IAsyncResult asyncResult = UsbDeviceEnumerator.BeginGetAvailableInterfaces(TimeSpan.FromSeconds(10), progress =>
                {
                });

                kis = discovery.getKnxInterfaceFromDiscoveryResult(UsbDeviceEnumerator.EndGetAvailableInterfaces(asyncResult));

            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
                kis = null;
            }
            return kis;
        }

        /// <summary>
        /// Gibt gefundene Discoveryobjekte zurück
        /// </summary>
        /// <returns></returns>
        internal List<KnxInterface> IpDiscovery(Action<List<KnxInterface>> del)
        {
            List<KnxInterface> kis = new List<KnxInterface>();
            try
            {
                KnxDiscovery discovery = new KnxDiscovery();
                DiscoveryClient dc = new DiscoveryClient(AdapterTypes.Tunnel | AdapterTypes.Router | AdapterTypes.UsbInterface);
                List<DiscoveryResult> discoveryResults = new List<DiscoveryResult>();

                // Each reported result is collected in the callback. WaitOne then blocks until the
                // 10-second discovery completes before the results are converted.
                IAsyncResult dcResult = dc.BeginDiscover(TimeSpan.FromSeconds(10), (progress, latest) =>
                {
                    discoveryResults.Add(latest);
                });

                dcResult.AsyncWaitHandle.WaitOne();
                // The converter returns entries with a ki member, and only that interface part is
                // kept.
                foreach (var item in discovery.getKnxInterfaceFromDiscoveryResult(discoveryResults.ToArray()))
                {
                    kis.Add(item.ki);
                }
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
                kis = null;
            }
            return kis;
        }

        /// <summary>
        /// Looks only for interfaces that are already known. A reported device is kept when its MAC
        /// address equals the HardwareID of a table router for one of the IDs still being searched.
        /// The matched ID is then crossed off the list. For example, with two known interfaces,
        /// once both MAC addresses have been seen the list is empty and the search is cancelled
        /// early instead of running the full 10 seconds.
        /// </summary>
        internal List<KnxInterface> IpDiscovery(List<KnxInterface> connections)
        {
            var connectionIds = connections.Select(k => k.ID).ToList();
            List<KnxInterface> kis = new List<KnxInterface>();
            try
            {
                KnxDiscovery discovery = new KnxDiscovery();
                DiscoveryClient dc = new DiscoveryClient(AdapterTypes.Tunnel | AdapterTypes.Router | AdapterTypes.UsbInterface);
                List<DiscoveryResult> discoveryResults = new List<DiscoveryResult>();

                IAsyncResult dcResult = dc.BeginDiscover(TimeSpan.FromSeconds(10), (progress, latest) =>
                {
                    Guid connectionkey = Guid.Empty;
                    foreach (var cId in connectionIds)
                    {
                        // IDs in connections that have no table entry can never match, so they
                        // stay in the list and keep the search running until the timeout.
                        if (progress.Info != null && routers.Keys.Any(r => r == cId) && progress.Info.MacAddress.ToString() == routers[cId].HardwareID)
                        {
                            discoveryResults.Add(progress.Info);
                            connectionkey = cId;
                        }
                    }
                    // If nothing matched, connectionkey is still Guid.Empty, and removing it from
                    // the list of known IDs changes nothing.
                    connectionIds.Remove(connectionkey);

                    if (connectionIds.Count == 0 && progress.CanBeCanceled)
                    {
                        progress.Cancel();
                    }
                });

                dcResult.AsyncWaitHandle.WaitOne();
                foreach (var item in discovery.getKnxInterfaceFromDiscoveryResult(discoveryResults.ToArray()))
                {
                    kis.Add(item.ki);
                }
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
                kis = null;
            }
            return kis;
        }

        /// <summary>
        /// Status poll: once a minute, until Dispose, looks for the known IP interfaces on the
        /// network and hands the ones found to del.
        /// </summary>
        internal void pollIpInterfaces(Action<List<KnxInterface>> del)
        {
            // WaitOne returns true once the token is cancelled, which ends the loop. Otherwise it
            // wakes every minute, so the first poll happens one minute after the call. The
            // in-memory interface list is searched, and a failed search (null) is not passed to
            // del.
            while (!cts.Token.WaitHandle.WaitOne(TimeSpan.FromMinutes(1)))
            {
                List<KnxInterface> found = IpDiscovery(QueueManagement.Routers.ToList());
                if (found != null)
                {
                    del(found);
                }
            }
        }

        internal List<KnxInterface> CheckConnection()
        {
            List<KnxInterface> connectedRouters = new List<KnxInterface>();
            // Walks the database records, not the table. A record without a table entry raises
            // KeyNotFoundException, which is logged as a failed router and skipped. Only
            // interfaces that report connected are returned.
            foreach (KnxInterface item in QueueManagement.GetRoutersFromDB())
            {
                try
                {
                    if (routers[item.ID].IsConnected())
                    {
                        connectedRouters.Add(item);
                    }
                }
                catch (KeyNotFoundException ex)
                {
                    var json = Logging.getJsonForException(ex);
                    QueueManagement.AddExceptionMessageToDB("Router ausgefallen bei Verbindungspruefung. " + json.ToString());
                    ConsoleWrapper.WriteException("Router ausgefallen bei Verbindungspruefung. " + json.ToString());
                }
                catch (Exception ex)
                {
                    var json = Logging.getJsonForException(ex);
                    QueueManagement.AddExceptionMessageToDB(json.ToString());
                    ConsoleWrapper.WriteException(json.ToString());
                }
            }
            return connectedRouters;
        }


        /// <summary>
        /// Static, so it works on the shared static table. An unknown Guid or a failing check is
        /// logged and returns null.
        /// </summary>
        internal static FromRouterMessageModel CheckConnection(Guid guid)
        {
            FromRouterMessageModel state = null;
            try
            {
                state=routers[guid].CheckCommunicationState();
            }
            catch (Exception ex)
            {
                var json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
            }
            return state;
        }

        /// <summary>
        /// Unknown IDs or failures return the default (false, NotConnectedToTheBus).
        /// </summary>
        internal (bool,BusConnectionDetail) GetConnectionState(Guid guid)
        {
            (bool, BusConnectionDetail) state = (false, BusConnectionDetail.NotConnectedToTheBus);
            // The two values are read one after the other. If the lookup succeeds but reading
            // CommunicationCheckResult throws, Item1 may already hold the real connection flag
            // while Item2 stays at NotConnectedToTheBus.
            try
            {
                state.Item1 = routers[guid].IsConnected();
                state.Item2 = routers[guid].CommunicationCheckResult;
            }
            catch (Exception ex)
            {
                JObject json = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(json.ToString());
                ConsoleWrapper.WriteException(json.ToString());
            }
            return state;
        }


        #endregion //Interface_Management
    }
}
