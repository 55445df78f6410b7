// Stand-in for the KNX Falcon SDK (Knx.Falcon.Sdk.Bus, discovery and USB enumeration), which is not
// served on NuGet. An in-memory bus: every Bus opened on the same line (same IP endpoint, multicast
// group or USB device) sees the same telegrams. A write is delivered back to all connected buses as
// GroupValueReceived, a read request is answered with the last value written to that group address,
// Connect/Disconnect change State and raise StateChanged. Discovery and USB enumeration find the
// interfaces listed in the file named by the environment variable KNX_FALCON_INTERFACES, one a line:
//   tunnel;<name>;<ip>;<port>;<mac>;<individual address>
//   router;<name>;<ip>;<port>;<mac>;<individual address>
//   usb;<name>;<device id>;<device path>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Knx.Bus.Common;
using Knx.Bus.Common.Configuration;
using Knx.Bus.Common.DataSecurity;
using Knx.Bus.Common.Exceptions;
using Knx.Bus.Common.GroupValues;

namespace Knx.Falcon.Sdk
{
    public class Bus : IDisposable
    {
        private sealed class Line
        {
            internal readonly List<Bus> Buses = new List<Bus>();
            internal readonly Dictionary<ushort, byte[]> LastValues = new Dictionary<ushort, byte[]>();
        }

        private static readonly Dictionary<string, Line> lines = new Dictionary<string, Line>();
        private readonly object stateLock = new object();
        private bool disposed;

        public Bus(ConnectorParameters parameters)
        {
            OpenParameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            State = BusConnectionStatus.Closed;
        }

        public event Action<GroupValueEventArgs> GroupValueReceived;

        public event Action<BusConnectionStatus> StateChanged;

        public ConnectorParameters OpenParameters { get; }

        public BusConnectionStatus State { get; private set; }

        public bool IsConnected => State == BusConnectionStatus.Connected;

        public GroupCommunicationSecurity GroupCommunicationSecurity { get; set; }

        private IndividualAddress OwnAddress
        {
            get
            {
                switch (OpenParameters)
                {
                    case KnxIpTunnelingConnectorParameters t: return t.IndividualAddress ?? new IndividualAddress(0xFFFF);
                    case KnxIpSecureTunnelingConnectorParameters s: return s.IndividualAddress ?? new IndividualAddress(0xFFFF);
                    case KnxIpRoutingConnectorParameters r: return r.KnxAddress ?? new IndividualAddress(0xFFFF);
                    default: return new IndividualAddress(0xFFFF);
                }
            }
        }

        public void Connect()
        {
            if (disposed) throw new ObjectDisposedException(nameof(Bus));
            lock (stateLock)
            {
                if (IsConnected) throw new ConnectorException("Already connected", ConnectorException.Reason.ConnectorNotOpened);
                lock (lines)
                {
                    if (!lines.TryGetValue(OpenParameters.LineKey, out Line line))
                    {
                        line = new Line();
                        lines[OpenParameters.LineKey] = line;
                    }
                    line.Buses.Add(this);
                }
                State = BusConnectionStatus.Connected;
            }
            StateChanged?.Invoke(State);
        }

        public void Disconnect()
        {
            lock (stateLock)
            {
                if (!IsConnected) return;
                lock (lines)
                {
                    if (lines.TryGetValue(OpenParameters.LineKey, out Line line)) line.Buses.Remove(this);
                }
                State = BusConnectionStatus.Closed;
            }
            StateChanged?.Invoke(State);
        }

        public void Dispose()
        {
            Disconnect();
            disposed = true;
        }

        public CheckCommunicationResult CheckCommunication()
        {
            return IsConnected ? CheckCommunicationResult.Ok : CheckCommunicationResult.NotConnectedToTheBus;
        }

        public void WriteValue(GroupAddress address, GroupValue value, Priority priority)
        {
            Line line = ConnectedLine();
            lock (line) line.LastValues[address.Value] = value.Value;
            Deliver(line, new GroupValueEventArgs(address, OwnAddress, priority, value, true, false, false));
        }

        public void SendReadValueRequest(GroupAddress address, Priority priority)
        {
            Line line = ConnectedLine();
            Deliver(line, new GroupValueEventArgs(address, OwnAddress, priority, null, false, true, false));
            byte[] last;
            lock (line) line.LastValues.TryGetValue(address.Value, out last);
            if (last != null)
            {
                Deliver(line, new GroupValueEventArgs(address, OwnAddress, priority, new GroupValue(last), false, false, true));
            }
        }

        public GroupValue ReadValue(GroupAddress address, Priority priority)
        {
            Line line = ConnectedLine();
            byte[] last;
            lock (line) line.LastValues.TryGetValue(address.Value, out last);
            if (last == null) throw new NoResponseReceivedException("No response received for " + address);
            return new GroupValue(last);
        }

        private Line ConnectedLine()
        {
            if (!IsConnected) throw new ConnectorException("Bus is not connected", ConnectorException.Reason.ConnectorNotOpened);
            lock (lines) return lines[OpenParameters.LineKey];
        }

        private static void Deliver(Line line, GroupValueEventArgs e)
        {
            List<Bus> buses;
            lock (lines) buses = line.Buses.ToList();
            foreach (Bus bus in buses)
            {
                bus.GroupValueReceived?.Invoke(e);
            }
        }
    }

    /// <summary>Reads the interface list named by KNX_FALCON_INTERFACES.</summary>
    internal static class KnownInterfaces
    {
        internal static List<string[]> Read(string kind)
        {
            var result = new List<string[]>();
            string file = Environment.GetEnvironmentVariable("KNX_FALCON_INTERFACES");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return result;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] fields = line.Split(';').Select(f => f.Trim()).ToArray();
                if (fields[0].Equals(kind, StringComparison.OrdinalIgnoreCase)) result.Add(fields);
            }
            return result;
        }

        /// <summary>Runs a search on a worker: reports each found item, stops early when cancelled.</summary>
        internal static Task<T[]> Search<T>(IEnumerable<T> found, Action<AsyncProgress<T[], T>> callback)
        {
            var cancel = new CancellationTokenSource();
            return Task.Run(() =>
            {
                var results = new List<T>();
                foreach (T item in found)
                {
                    if (cancel.IsCancellationRequested) break;
                    results.Add(item);
                    callback?.Invoke(new AsyncProgress<T[], T>(results.ToArray(), item, cancel));
                }
                return results.ToArray();
            });
        }
    }
}

namespace Knx.Bus.Common.KnxIp
{
    [Flags]
    public enum AdapterTypes
    {
        Tunnel = 1,
        Router = 2,
        UsbInterface = 4,
        All = Tunnel | Router | UsbInterface
    }

    public class DiscoveryResult
    {
        public string FriendlyName { get; set; }
        public IPEndPoint ControlEndpoint { get; set; }
        public PhysicalAddress MacAddress { get; set; }
        public IndividualAddress IndividualAddress { get; set; }
        public AdapterTypes AdapterType { get; set; }
    }

    public class DiscoveryClient
    {
        private readonly AdapterTypes types;

        public DiscoveryClient(AdapterTypes types) { this.types = types; }

        public IAsyncResult BeginDiscover(TimeSpan timeout, Action<AsyncProgress<DiscoveryResult[], DiscoveryResult>> callback)
        {
            return Knx.Falcon.Sdk.KnownInterfaces.Search(Found(), callback);
        }

        public IAsyncResult BeginDiscover(TimeSpan timeout, Action<AsyncProgress<DiscoveryResult[], DiscoveryResult>, DiscoveryResult> callback)
        {
            return Knx.Falcon.Sdk.KnownInterfaces.Search(Found(), p => callback(p, p.Info));
        }

        private IEnumerable<DiscoveryResult> Found()
        {
            foreach (var kind in new[] { ("tunnel", AdapterTypes.Tunnel), ("router", AdapterTypes.Router) })
            {
                if (!types.HasFlag(kind.Item2)) continue;
                foreach (string[] f in Knx.Falcon.Sdk.KnownInterfaces.Read(kind.Item1))
                {
                    yield return new DiscoveryResult
                    {
                        AdapterType = kind.Item2,
                        FriendlyName = f[1],
                        ControlEndpoint = new IPEndPoint(IPAddress.Parse(f[2]), int.Parse(f[3])),
                        MacAddress = PhysicalAddress.Parse(f[4]),
                        IndividualAddress = f.Length > 5 ? f[5] : null
                    };
                }
            }
        }
    }
}

namespace Knx.Bus.Common.Utils
{
    public static class UsbDeviceEnumerator
    {
        public static IAsyncResult BeginGetAvailableInterfaces(TimeSpan timeout, Action<AsyncProgress<KnxUsbDeviceInfo[], KnxUsbDeviceInfo>> callback)
        {
            var found = Knx.Falcon.Sdk.KnownInterfaces.Read("usb")
                .Select(f => new KnxUsbDeviceInfo { DisplayName = f[1], DeviceId = f[2], DevicePath = f.Length > 3 ? f[3] : null })
                .ToList();
            return Knx.Falcon.Sdk.KnownInterfaces.Search(found, callback);
        }

        public static KnxUsbDeviceInfo[] EndGetAvailableInterfaces(IAsyncResult asyncResult)
        {
            return ((Task<KnxUsbDeviceInfo[]>)asyncResult).Result;
        }
    }
}
