/*
 * Wraps one Falcon SDK bus connection for a KNX interface and translates between it and the client
 * message models. The constructor builds the bus from connector parameters and subscribes two
 * handlers. State changes run a communication check, and received group telegrams become
 * FromRouterMessageModel objects; both are passed to every subscriber of OnMessageReceive. Client
 * requests arrive through WriteValue, ReadValue and SendReadValueRequest, and Update swaps in a
 * new bus while keeping its group security keys. Most methods log exceptions to the console and
 * the database queue and signal failure with a bool or a default value instead of throwing.
 */
using Knx.Bus.Common;
using Knx.Bus.Common.Configuration;
using Knx.Bus.Common.DataSecurity;
using Knx.Bus.Common.Exceptions;
using Knx.Bus.Common.GroupValues;
using Knx.Bus.Common.KnxIp;
using Knx.Falcon.Sdk;
using Knx150ClientApi.FalconModels;
using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;

namespace KnxConsole150.Falcon_Handler
{
    internal class KnxRouter
    {
        /// <summary>
        /// The SDK bus. Update replaces it, so the handlers and the security object must be
        /// attached again to each new instance.
        /// </summary>
        private Knx.Falcon.Sdk.Bus bus;

        private string friendlyName;

        private ConnectorParameters connectorParameters;

        private Guid guid;

        /// <summary>
        /// Last communication check result. It is set on each state change and on a
        /// ConnectorException in Connect or Update, and CheckCommunicationState reads it back.
        /// </summary>
        private BusConnectionDetail communicationCheckResult;

        private string hardwareID;

        /// <summary>
        /// Backing delegate for the OnMessageReceive event. The event accessors combine and remove
        /// handlers on it atomically, and BusOnStateChanged and WriteModelInQueue invoke it
        /// directly.
        /// </summary>
        private MessageReceivedHandler MessageReceivedHandler;

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="FriendlyName"></param>
        /// <param name="Guid"></param>
        /// <param name="ConnectorParameters"></param>
        internal KnxRouter(string FriendlyName, Guid Guid, ConnectorParameters ConnectorParameters, string HardwareID)
        {
            this.FriendlyName = FriendlyName;
            this.Guid = Guid;
            this.ConnectorParameters = ConnectorParameters;
            this.HardwareID = HardwareID;
            // Creating the bus does not open the connection; Connect does that later.
            bus = new Knx.Falcon.Sdk.Bus(ConnectorParameters);
            logCreateRouter("Start create Router \"" + FriendlyName + "\" (" + HardwareID + ")");
            // Both handlers are attached before any Connect call, so the first state change
            // already reaches subscribers.
            bus.GroupValueReceived += (Action<GroupValueEventArgs>)BusOnGroupValueReceived;
            bus.StateChanged += (Action<Knx.Bus.Common.BusConnectionStatus>)BusOnStateChanged;

        }

        private void logCreateRouter(string message)
        {
            // The message comes first and the millisecond timestamp follows the arrow.
            ConsoleWrapper.WriteInformation(string.Format("[{0}] -> {1}", message, timestamp()), ConsoleColor.DarkMagenta);
        }

        /// <summary>
        /// Returns whole milliseconds elapsed since a fixed UTC epoch set in the code. The cast
        /// truncates the fraction, so 1500.9 ms becomes 1500.
        /// </summary>
        private long timestamp()
        {
            var epoch = new DateTime(2018, 1, 5, 0, 0, 0, DateTimeKind.Utc);
            var elapsedSpan = new TimeSpan(DateTime.UtcNow.Ticks - epoch.Ticks);
            return (long)elapsedSpan.TotalMilliseconds;
        }

        /// <summary>
        /// Variables
        /// </summary>
        internal string FriendlyName { get => friendlyName; set => friendlyName = value; }

        internal Knx.Bus.Common.Configuration.ConnectorParameters ConnectorParameters { get => connectorParameters; set => connectorParameters = value; }

        internal Guid Guid { get => guid; set => guid = value; }

        internal BusConnectionDetail CommunicationCheckResult { get => communicationCheckResult; set => communicationCheckResult = value; }

        public string HardwareID { get => hardwareID; set => hardwareID = value; }

        /// <summary>
        /// Falcon SDK events
        /// </summary>
        /// <param name="obj"></param>
        internal void BusOnStateChanged(Knx.Bus.Common.BusConnectionStatus obj)
        {
            // The SDK status is mapped to the client API enum by name, so Enum.Parse throws if the
            // client enum has no member with the same name.
            var message = new FromRouterMessageModel
            {
                IsConnectionState = true,
                ConnectionState = (Knx150ClientApi.FalconModels.BusConnectionStatus)Enum.Parse(typeof(Knx150ClientApi.FalconModels.BusConnectionStatus), obj.ToString()),
            };
            // A fresh communication check runs on every state change. Its result is stored so that
            // CheckCommunicationState can report it later without touching the bus.
            CommunicationCheckResult = Converter.ToBusConnectionDetail(bus.CheckCommunication());
            message.CommunicationCheckResult = CommunicationCheckResult;
            string checkResult = Enum.GetName(typeof(BusConnectionDetail), CommunicationCheckResult);
            ConsoleWrapper.WriteInformation($"Router \"{FriendlyName}\" with Guid \"{Guid}\" connect state: {IsConnected()} -> {Enum.GetName(typeof(Knx.Bus.Common.BusConnectionStatus), GetBusState())}, Communication Check: {checkResult}", ConsoleColor.Cyan);

            // Each state change gets its own database log entry under a newly generated Guid.
            QueueManagement.AddMessageToDB(Logging.getJsonForMessage("Communication Check: " + checkResult + ".", FriendlyName).ToString(), "KnxRouter.BusOnStateChanged", Guid.NewGuid(), FriendlyName, string.Empty);
            // Subscribers are notified only after the console and database logging has run.
            MessageReceivedHandler(this, message);
        }

        /// <summary>
        /// The SDK calls this for each received group telegram. It logs the telegram's flags and
        /// its value as hex, then forwards it to subscribers through WriteModelInQueue.
        /// </summary>
        internal void BusOnGroupValueReceived(GroupValueEventArgs obj)
        {
            ConsoleWrapper.WriteInformation("Knx Group Message with Router \"" + FriendlyName + "\", " + string.Format("IndividualAddress [{0}]", obj.IndividualAddress) + string.Format("Address [{0}] ", obj.Address) + string.Format("Priority {0}", obj.TelegramPriority) + (obj.IsConfirmation ? " Confirmation" : string.Empty) + (obj.IsResponse ? " Response" : string.Empty) + (obj.IsRead ? " Read" : string.Empty) + (obj.IsWrite ? " Write" : string.Empty) + (obj.IsSecure ? " Secure" : string.Empty) + " Value: " + Utility.getHexRepresentation(obj.Value.Value), ConsoleColor.Cyan);
            WriteModelInQueue(obj);
        }

        /// <summary>
        /// Connect to Falcon Router by Connector parameters
        /// </summary>
        internal bool Connect()
        {
            // Returns true only if bus.Connect returned without throwing.
            bool ret = false;

            try
            {
                bus.Connect();
                ret = true;
            }
            catch (ConnectorException cex)
            {
                // The connector's failure reason is kept so that later CheckCommunicationState
                // calls can report why the connection failed.
                CommunicationCheckResult = Converter.ToBusConnectionDetail(cex.ErrorReason);
                JObject exJObject = Logging.getJsonForException(cex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.Connect", "Knx.Bus.Common.Exceptions.ConnectorException", 108);
                ConsoleWrapper.WriteException("Router \"" + FriendlyName + "\" (ConnectorException): " + cex.Message + " Reason: " + Enum.GetName(typeof(ConnectorException.Reason), cex.ErrorReason), Guid);
            }
            catch (Exception ex)
            {
                JObject exJObject = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.Connect", "System.Exception", 114);
                ConsoleWrapper.WriteException("Router \"" + FriendlyName + "\" (Exception): " + exJObject.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Disconnect from KNX Falcon Router
        /// </summary>
        internal bool Disconnect()
        {
            // Any exception during disconnect is logged and gives false.
            bool ret = false;
            try
            {
                bus.Disconnect();
                ret = true;
            }
            catch (Exception e)
            {
                var exJObject = Logging.getJsonForException(e);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.Disconnect", "System.Exception", 132);
                ConsoleWrapper.WriteException(exJObject.ToString());
            }
            return ret;

        }

        /// <summary>
        /// Releases the SDK bus and reports success as a bool; any exception is logged and gives
        /// false.
        /// </summary>
        internal bool Dispose()
        {
            bool ret = false;
            try
            {
                bus.Dispose();
                ret = true;
            }
            catch (Exception ex)
            {
                var exJObject = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.Dispose", "System.Exception", 150);
                ConsoleWrapper.WriteException(exJObject.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Reconnect to Falcon router after Disconnect it
        /// </summary>
        internal bool Reconnect()
        {
            // Connect runs even when Disconnect failed, because the non-short-circuit & evaluates
            // both operands. For example, Disconnect false and Connect true yields false.
            var result = Disconnect();
            result = result & Connect();
            return (result);
        }

        /// <summary>
        /// Check if router is connected to Falcon Firmware
        /// </summary>
        /// <returns>True if connected, false if not</returns>
        internal bool IsConnected()
        {
            // A missing bus, or an IsConnected property that throws, both yield false.
            bool ret = false;
            try
            {
                if (bus != null)
                {
                    ret = bus.IsConnected;
                }
            }
            catch (Exception ex)
            {
                var exJObject = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.IsConnected", "System.Exception", 178);
                ConsoleWrapper.WriteException(exJObject.ToString());
            }
            return ret;
        }

        /// <summary>
        /// Get actual State of Falcon Router
        /// </summary>
        /// <returns>State of Router (BusConnectionState)</returns>
        internal Knx.Bus.Common.BusConnectionStatus GetBusState()
        {
            // FlashUpdate is returned when the bus is null or reading its State throws, so callers
            // get that value instead of an exception.
            Knx.Bus.Common.BusConnectionStatus ret = Knx.Bus.Common.BusConnectionStatus.FlashUpdate;
            try
            {
                if (bus != null)
                {
                    ret = bus.State;
                }
            }
            catch (Exception ex)
            {
                var exJObject = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.GetBusState", "System.Exception", 198);
                ConsoleWrapper.WriteException(exJObject.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Builds a connection-state message from the live bus state and the stored check result.
        /// Unlike BusOnStateChanged it runs no new check, so the result comes from the last state
        /// change or failed connect. Exceptions from the bus or from the by-name enum mapping are
        /// not caught here.
        /// </summary>
        internal FromRouterMessageModel CheckCommunicationState()
        {
            FromRouterMessageModel connectionMessageModel = new FromRouterMessageModel
            {
                IsConnectionState = true,
                ConnectionState = (Knx150ClientApi.FalconModels.BusConnectionStatus)Enum.Parse(typeof(Knx150ClientApi.FalconModels.BusConnectionStatus), bus.State.ToString()),
                CommunicationCheckResult = this.CommunicationCheckResult
            };
            return connectionMessageModel;
        }

        /// <summary>
        /// ToRouterMessageModel Implements messages from client to router 
        /// </summary>
        internal bool WriteValue(ToRouterMessageModel message)
        {
            bool ret = false;
            // A null message returns false without touching the bus.
            if (message != null)
            {
                try
                {
                    var groupValue = getNewGroupValue(message);
                    if (groupValue != null)
                    {
                        // The group address is cast from the message, and the client priority is
                        // mapped to the SDK Priority enum by name.
                        bus.WriteValue((GroupAddress)message.GroupAdress, groupValue, (Knx.Bus.Common.Priority)(Enum.Parse(typeof(Knx.Bus.Common.Priority), message.Priority.ToString())));
                    }
                    ret = true;
                }
                catch (NoResponseReceivedException ex)
                {
                    // A missing response is logged together with its reason. Other exceptions fall
                    // to the general handler below, and both paths return false.
                    QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString(), "KnxRouter.WriteValue", "Knx.Bus.Common.Exceptions.NoResponseReceivedException", 235);
                    ConsoleWrapper.WriteException("Router \"" + FriendlyName + "\" (Exception): " + ex.Message + " Reason: " + ex.ErrorReason.ToString());
                }
                catch (Exception e)
                {
                    var exJObject = Logging.getJsonForException(e);
                    QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.WriteValue", "System.Exception", 241);
                    ConsoleWrapper.WriteException("Router \"" + FriendlyName + "\" (Exception): " + exJObject.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the bus with new connector parameters while keeping the loaded
        /// GroupCommunicationSecurity. The new bus is connected only if the old one was connected,
        /// so a disconnected router stays disconnected.
        /// </summary>
        internal bool Update(ConnectorParameters Parameters)
        {
            bool ret = false;
            try
            {
                bool BusWasConnected = false;
                // Read before the old bus is disposed, so the loaded keyring survives the swap.
                Knx.Bus.Common.DataSecurity.GroupCommunicationSecurity savedSecurity = bus.GroupCommunicationSecurity;
                if (bus.IsConnected)
                {
                    bus.Disconnect();
                    bus.Dispose();
                    BusWasConnected = true;
                }
                bus = new Knx.Falcon.Sdk.Bus(Parameters);
                bus.GroupCommunicationSecurity = savedSecurity;
                // The new bus needs both handlers again, since they were attached to the old
                // instance.
                bus.GroupValueReceived += (Action<GroupValueEventArgs>)BusOnGroupValueReceived;
                bus.StateChanged += (Action<Knx.Bus.Common.BusConnectionStatus>)BusOnStateChanged;

                if (BusWasConnected)
                {
                    // For tunneling, the individual address from the new parameters is copied onto
                    // the bus's open parameters before reconnecting.
                    if (bus.OpenParameters is KnxIpTunnelingConnectorParameters)
                    {
                        (bus.OpenParameters as KnxIpTunnelingConnectorParameters).IndividualAddress = (Parameters as KnxIpTunnelingConnectorParameters).IndividualAddress;
                    }
                    bus.Connect();
                    logCreateRouter("Update Router \"" + FriendlyName + "\" (" + HardwareID + ")");
                }
                ret = true;
            }
            catch (ConnectorException cex)
            {
                // As in Connect, the failure reason is stored for CheckCommunicationState.
                CommunicationCheckResult = Converter.ToBusConnectionDetail(cex.ErrorReason);
                var exJObject = Logging.getJsonForException(cex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.Update", "Knx.Bus.Common.Exceptions.ConnectorException", 286);
                ConsoleWrapper.WriteException("Router \"" + FriendlyName + "\" (Exception): " + exJObject.ToString() + " Set your KNX device to ProgrammingMode while updating GroupCommunicationSecurity to your device in the Falcon Firmware");
            }
            catch (Exception ex)
            {
                var exJObject = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.Update", "System.Exception", 292);
                ConsoleWrapper.WriteException("Router \"" + FriendlyName + "\" (Exception): " + exJObject.ToString() + " Set your KNX device to ProgrammingMode while updating GroupCommunicationSecurity to your device in the Falcon Firmware");
            }

            return ret;
        }

        /// <summary>
        /// load secureGroupCommunication Security data
        /// </summary>
        /// <param name="KeyringFileName">File name of the keyring in the keyring folder</param>
        /// <param name="password">Password</param>
        internal void LoadSecurityData(string KeyringFileName, SecureString password)
        {
            try
            {
                // KeyringFileName is combined with the KeyRingFolderPath setting. Per
                // Path.Combine, a relative name lands under that folder, while an absolute path
                // replaces it.
                string fileName = Path.Combine(Properties.Settings.Default.KeyRingFolderPath, KeyringFileName);
                if (File.Exists(fileName))
                {
                    Knx.Bus.Common.DataSecurity.GroupCommunicationSecurity groupComSec = Knx.Bus.Common.DataSecurity.GroupCommunicationSecurity.Load(fileName, password);
                    logCreateRouter("Key file load for Router \"" + FriendlyName + "\" (" + HardwareID + ")");

                    // The security object must be on the bus before the counter calls, because
                    // both of them skip their work while bus.GroupCommunicationSecurity is null.
                    bus.GroupCommunicationSecurity = groupComSec;
                    // Stored sequence counters are loaded and then saved right after the keyring
                    // loads, without a password.
                    LoadSequenceCounter();
                    SaveSequenceCounter();
                }
                else
                {
                    ConsoleWrapper.WriteWarning("Can´t open Keyring file, because file not exists: " + fileName);
                }
            }
            catch (Exception ex)
            {
                // Any exception from loading the keyring or from the counter files ends here and
                // is logged, not rethrown.
                var exJObject = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.LoadSecurityData", "System.Exception", 323);
                ConsoleWrapper.WriteException(exJObject.ToString());
            }
        }

        /// <summary>
        /// Writes the per-device sequence counters to HardwareID plus "_sqc.xml" in the keyring
        /// folder; for example, HardwareID ABC gives ABC_sqc.xml. Nothing happens while no security
        /// is loaded, and file errors propagate to the caller.
        /// </summary>
        internal void SaveSequenceCounter(SecureString password = null)
        {
            string SequenceFileName = Path.Combine(Properties.Settings.Default.KeyRingFolderPath, HardwareID + "_sqc.xml");

            if (bus?.GroupCommunicationSecurity != null)
            {
                bus.GroupCommunicationSecurity.SaveDeviceSequenceCounters(SequenceFileName, password);
                logCreateRouter("Save sequence counter for Router \"" + FriendlyName + "\" (" + HardwareID + ")");
            }
        }

        /// <summary>
        /// Reads the same file that SaveSequenceCounter writes. A missing file or missing security
        /// is skipped silently, and other errors propagate.
        /// </summary>
        internal void LoadSequenceCounter(SecureString password = null)
        {
            string SequenceFileName = Path.Combine(Properties.Settings.Default.KeyRingFolderPath, HardwareID + "_sqc.xml");

            if (bus?.GroupCommunicationSecurity != null && File.Exists(SequenceFileName))
            {
                bus.GroupCommunicationSecurity.LoadDeviceSequenceCounters(SequenceFileName, password);
            }
        }

        /// <summary>
        /// Get GroupValue from ToRouterMessageModel
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private Knx.Bus.Common.GroupValues.GroupValue getNewGroupValue(ToRouterMessageModel message)
        {
            Knx.Bus.Common.GroupValues.GroupValue groupValue = null;

            // Maps the client's raw bytes to an SDK GroupValue. Every case except ByteArray reads
            // only Value[0], so an empty array throws.
            switch (message.ValueType)
            {
                case RouterValueType.Boolean:
                    // BitConverter.ToBoolean is true for any nonzero first byte; for example, 0x02
                    // gives true.
                    groupValue = new GroupValue(BitConverter.ToBoolean(message.Value, 0));
                    break;
                case RouterValueType.Byte:
                    groupValue = new GroupValue(message.Value[0]);
                    break;
                case RouterValueType.ByteArray:
                    groupValue = new GroupValue(message.Value);
                    break;
                case RouterValueType.TwoBit:
                    // The masks keep only the bits each type can hold: 0xFF becomes 3 for TwoBit
                    // and 15 for FourBit, and 0x47 becomes 0x07 for SixBit.
                    groupValue = new GroupValue(new TwoBit(message.Value[0] & 0x03));
                    break;
                case RouterValueType.FourBit:
                    groupValue = new GroupValue(new FourBit(message.Value[0] & 0x0f));
                    break;
                case RouterValueType.SixBit:
                    groupValue = new GroupValue(new SixBit(message.Value[0] & 0x3f));
                    break;
                default:
                    // An unknown value type yields null, and WriteValue then sends nothing.
                    groupValue = null;
                    break;
            }
            return groupValue;
        }

        internal bool ReadValue(ToRouterMessageModel message)
        {
            bool ret = false;
            if (message != null)
            {
                try
                {
                    // Blocks for the response and overwrites message.Value with the returned
                    // bytes, so the caller reads the result from the same object. Reads always go
                    // out at Low priority.
                    message.Value = bus.ReadValue((GroupAddress)message.GroupAdress, Knx.Bus.Common.Priority.Low).Value;
                    ret = true;
                }
                catch (Exception e)
                {
                    var exJObject = Logging.getJsonForException(e);
                    QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.ReadValue", "System.Exception", 400);
                    ConsoleWrapper.WriteException(exJObject.ToString());
                }
            }
            return ret;
        }

        internal bool SendReadValueRequest(ToRouterMessageModel message)
        {
            bool ret = false;
            if (message != null)
            {
                try
                {
                    // Only sends the read request at Low priority and returns without waiting for
                    // an answer.
                    bus.SendReadValueRequest((GroupAddress)message.GroupAdress, Knx.Bus.Common.Priority.Low);
                    ret = true;
                }
                catch (Exception e)
                {
                    var exJObject = Logging.getJsonForException(e);
                    QueueManagement.AddExceptionMessageToDB(exJObject.ToString(), "KnxRouter.SendReadValueRequest", "System.Exception", 427);
                    ConsoleWrapper.WriteException(exJObject.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// TXQueue from KnxRouter to client
        /// </summary>
        internal void WriteModelInQueue(GroupValueEventArgs obj)
        {
            // IsConnectionState false marks this as a telegram rather than a state message, and
            // IsConfirmationError is always false here. The priority is mapped to the client enum
            // by name.
            FromRouterMessageModel messageModel = new FromRouterMessageModel()
            {
                IsConnectionState = false,
                GroupAdress = obj.Address.ToString(),
                IndividualAdress = (string)obj.IndividualAddress,
                IsConfirmation = obj.IsConfirmation,
                IsConfirmationError = false,
                IsRead = obj.IsRead,
                IsResponse = obj.IsResponse,
                IsSecure = obj.IsSecure,
                IsWrite = obj.IsWrite,
                Priority = (Knx150ClientApi.FalconModels.Priority)(Enum.Parse(typeof(Knx150ClientApi.FalconModels.Priority), obj.TelegramPriority.ToString())),
                Value = obj.Value.Value,
            };
            MessageReceivedHandler(this, messageModel);
        }

        /// <summary>
        /// adds MessageReceivedHandler to this router instance
        /// </summary>
        internal event MessageReceivedHandler OnMessageReceive
        {
            // Lock-free add: combines the handler with a snapshot of the delegate and swaps it in
            // with CompareExchange. It retries if another thread changed the delegate between the
            // read and the swap.
            add
            {
                MessageReceivedHandler currentHandler = MessageReceivedHandler;
                MessageReceivedHandler expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref MessageReceivedHandler, (MessageReceivedHandler)Delegate.Combine(expectedHandler, value), currentHandler);
                }
                while (currentHandler != expectedHandler);
            }
            // Uses the same retry loop as add, with Delegate.Remove. Removing a handler that is
            // not subscribed leaves the delegate unchanged.
            remove
            {
                MessageReceivedHandler currentHandler = MessageReceivedHandler;
                MessageReceivedHandler expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref MessageReceivedHandler, (MessageReceivedHandler)Delegate.Remove(expectedHandler, value), currentHandler);
                }
                while (currentHandler != expectedHandler);
            }
        }

        /// <summary>
        /// Starts a discovery over all adapter types with a 10-second window and waits on its
        /// handle, so the call returns only after discovery ends. Only the first matching result
        /// across all progress callbacks is kept, and null is returned if none matched.
        /// </summary>
        internal DiscoveryResult DiscoverAsync()
        {
            var discoveryClient = new DiscoveryClient(AdapterTypes.All);
            DiscoveryResult Device = null;
            var asyncResult = discoveryClient.BeginDiscover(TimeSpan.FromSeconds(10), (AsyncProgress<DiscoveryResult[], DiscoveryResult> progress) =>
            {
                foreach (var found in progress.Result)
                {
                    // With secure parameters only endpoints with an InterNetwork address family
                    // match. Otherwise the family of the configured IP is used, and nothing
                    // matches when no IP is configured.
                    if (usesSecure() && found.ControlEndpoint.AddressFamily.HasFlag(AddressFamily.InterNetwork))
                    {
                        if (Device == null)
                        {
                            Device = found;
                        }
                    }
                    if (!usesSecure() && getIp() != null && found.ControlEndpoint.AddressFamily.HasFlag(getIp().AddressFamily))
                    {
                        if (Device == null)
                        {
                            Device = found;
                        }
                    }
                }
            });
            asyncResult.AsyncWaitHandle.WaitOne();
            return Device;
        }

        /// <summary>
        /// Only the two tunneling parameter types yield an IP address here; routing and any other
        /// parameters give null.
        /// </summary>
        internal IPAddress getIp(ConnectorParameters connectorParameters)
        {
            IPAddress address=null;
            if(connectorParameters is KnxIpTunnelingConnectorParameters)
            {
                address = (connectorParameters as KnxIpTunnelingConnectorParameters).IpAddress;

            }
            else if (connectorParameters is KnxIpSecureTunnelingConnectorParameters)
            {
                address = (connectorParameters as KnxIpSecureTunnelingConnectorParameters).IpAddress;

            }
            return address;
        }

        internal IPAddress getIp()
        {
            return getIp(ConnectorParameters);
        }

        /// <summary>
        /// True for secure tunneling or secure routing parameters. DiscoverAsync uses it to choose
        /// which address family check to apply.
        /// </summary>
        internal bool usesSecure()
        {
            return ConnectorParameters is KnxIpSecureTunnelingConnectorParameters || ConnectorParameters is KnxIpSecureRoutingConnectorParameters;
        }
    }
}
