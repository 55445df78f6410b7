// Stand-in for the KNX Falcon SDK (namespace Knx.Bus.Common.Configuration), which is not served on
// NuGet. Connection parameters of the in-memory bus (Bus.cs) and their connection strings:
// "Type=<kind>;Key=Value;..." as written by ToConnectionString and read by FromConnectionString.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;

namespace Knx.Bus.Common.Configuration
{
    public abstract class ConnectorParameters
    {
        public virtual bool IsSecure => false;

        /// <summary>Key of the bus line this connects to; buses with the same key share telegrams.</summary>
        internal abstract string LineKey { get; }

        protected abstract string Kind { get; }

        protected abstract IEnumerable<KeyValuePair<string, string>> Fields();

        protected abstract void Read(IDictionary<string, string> fields);

        public string ToConnectionString() => ToConnectionString(null);

        /// <summary>With a password, the keyring data of a secure connection is kept in the string (the stand-in keeps the keyring path).</summary>
        public string ToConnectionString(SecureString password)
        {
            var parts = new List<string> { "Type=" + Kind };
            foreach (var field in Fields())
            {
                if (field.Value != null) parts.Add(field.Key + "=" + field.Value);
            }
            return string.Join(";", parts);
        }

        public static ConnectorParameters FromConnectionString(string connectionString) => FromConnectionString(connectionString, null);

        public static ConnectorParameters FromConnectionString(string connectionString, SecureString password)
        {
            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) throw new FormatException("Invalid connection string part: " + part);
                fields[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
            }
            if (!fields.TryGetValue("Type", out string kind)) throw new FormatException("Connection string has no Type: " + connectionString);
            ConnectorParameters cp;
            switch (kind)
            {
                case "IpTunneling": cp = new KnxIpTunnelingConnectorParameters(); break;
                case "IpSecureTunneling": cp = new KnxIpSecureTunnelingConnectorParameters(); break;
                case "IpRouting": cp = new KnxIpRoutingConnectorParameters(); break;
                case "IpSecureRouting": cp = new KnxIpSecureRoutingConnectorParameters(); break;
                case "Usb": cp = new UsbConnectorParameters(); break;
                default: throw new FormatException("Unknown connection type: " + kind);
            }
            cp.Read(fields);
            return cp;
        }

        internal static string Get(IDictionary<string, string> fields, string key) => fields.TryGetValue(key, out string v) ? v : null;
    }

    /// <summary>What the plain and the secure tunneling parameters share (the stand-in's own base).</summary>
    public abstract class KnxIpTunnelingConnectorParametersBase : ConnectorParameters
    {
        internal KnxIpTunnelingConnectorParametersBase() { }

        protected KnxIpTunnelingConnectorParametersBase(string ipAddress, ushort port, bool useNat)
        {
            IpAddress = IPAddress.Parse(ipAddress);
            IpPort = port;
            UseNat = useNat;
        }

        public IPAddress IpAddress { get; set; }
        public ushort IpPort { get; set; }
        public bool UseNat { get; set; }
        public IndividualAddress IndividualAddress { get; set; }

        internal override string LineKey => "ip:" + IpAddress + ":" + IpPort;

        protected override IEnumerable<KeyValuePair<string, string>> Fields()
        {
            yield return new KeyValuePair<string, string>("HostAddress", IpAddress?.ToString());
            yield return new KeyValuePair<string, string>("Port", IpPort.ToString());
            yield return new KeyValuePair<string, string>("UseNat", UseNat.ToString());
            yield return new KeyValuePair<string, string>("IndividualAddress", IndividualAddress?.ToString());
        }

        protected override void Read(IDictionary<string, string> fields)
        {
            IpAddress = IPAddress.Parse(Get(fields, "HostAddress"));
            IpPort = ushort.Parse(Get(fields, "Port") ?? "3671");
            UseNat = bool.Parse(Get(fields, "UseNat") ?? "false");
            IndividualAddress = Get(fields, "IndividualAddress");
        }
    }

    public class KnxIpTunnelingConnectorParameters : KnxIpTunnelingConnectorParametersBase
    {
        internal KnxIpTunnelingConnectorParameters() { }

        public KnxIpTunnelingConnectorParameters(string ipAddress, ushort port, bool useNat) : base(ipAddress, port, useNat) { }

        public bool FallbackToAnyIndividualAddress { get; set; }

        protected override string Kind => "IpTunneling";
    }

    public class KnxIpSecureTunnelingConnectorParameters : KnxIpTunnelingConnectorParametersBase
    {
        internal KnxIpSecureTunnelingConnectorParameters() { }

        public KnxIpSecureTunnelingConnectorParameters(string ipAddress, ushort port, bool useNat) : base(ipAddress, port, useNat) { }

        public string KeyringFile { get; private set; }
        public override bool IsSecure => true;

        /// <summary>Loads the keyring; the stand-in only checks that the file is there.</summary>
        public bool LoadSecurityData(string keyringFile, SecureString password)
        {
            if (!File.Exists(keyringFile)) return false;
            KeyringFile = keyringFile;
            return true;
        }

        protected override string Kind => "IpSecureTunneling";

        protected override IEnumerable<KeyValuePair<string, string>> Fields()
        {
            return base.Fields().Append(new KeyValuePair<string, string>("Keyring", KeyringFile));
        }

        protected override void Read(IDictionary<string, string> fields)
        {
            base.Read(fields);
            KeyringFile = Get(fields, "Keyring");
        }
    }

    public class KnxIpRoutingConnectorParameters : ConnectorParameters
    {
        internal KnxIpRoutingConnectorParameters() { }

        public KnxIpRoutingConnectorParameters(string multicastAddress, IndividualAddress knxAddress, IPAddress localAddress)
        {
            MulticastAddress = IPAddress.Parse(multicastAddress ?? "224.0.23.12");
            KnxAddress = knxAddress;
            LocalAddress = localAddress;
        }

        public IPAddress MulticastAddress { get; set; }
        public IndividualAddress KnxAddress { get; set; }
        public IPAddress LocalAddress { get; set; }

        internal override string LineKey => "mc:" + MulticastAddress;
        protected override string Kind => "IpRouting";

        protected override IEnumerable<KeyValuePair<string, string>> Fields()
        {
            yield return new KeyValuePair<string, string>("MulticastAddress", MulticastAddress?.ToString());
            yield return new KeyValuePair<string, string>("KnxAddress", KnxAddress?.ToString());
            yield return new KeyValuePair<string, string>("LocalAddress", LocalAddress?.ToString());
        }

        protected override void Read(IDictionary<string, string> fields)
        {
            MulticastAddress = IPAddress.Parse(Get(fields, "MulticastAddress") ?? "224.0.23.12");
            KnxAddress = Get(fields, "KnxAddress");
            string local = Get(fields, "LocalAddress");
            LocalAddress = local == null ? null : IPAddress.Parse(local);
        }
    }

    public class KnxIpSecureRoutingConnectorParameters : KnxIpRoutingConnectorParameters
    {
        internal KnxIpSecureRoutingConnectorParameters() { }

        public KnxIpSecureRoutingConnectorParameters(string multicastAddress, IndividualAddress knxAddress, IPAddress localAddress)
            : base(multicastAddress, knxAddress, localAddress) { }

        public string KeyringFile { get; private set; }
        public override bool IsSecure => true;

        /// <summary>Loads the keyring; the stand-in only checks that the file is there.</summary>
        public bool LoadSecurityData(string keyringFile, SecureString password)
        {
            if (!File.Exists(keyringFile)) return false;
            KeyringFile = keyringFile;
            return true;
        }

        protected override string Kind => "IpSecureRouting";

        protected override IEnumerable<KeyValuePair<string, string>> Fields()
        {
            return base.Fields().Concat(new[] { new KeyValuePair<string, string>("Keyring", KeyringFile) });
        }

        protected override void Read(IDictionary<string, string> fields)
        {
            base.Read(fields);
            KeyringFile = Get(fields, "Keyring");
        }
    }

    public class KnxUsbDeviceInfo
    {
        public string DeviceId { get; set; }
        public string DevicePath { get; set; }
        public string DisplayName { get; set; }
    }

    public class UsbConnectorParameters : ConnectorParameters
    {
        internal UsbConnectorParameters() { }

        public UsbConnectorParameters(KnxUsbDeviceInfo device)
        {
            DeviceId = device.DeviceId;
            DevicePath = device.DevicePath;
        }

        public string DeviceId { get; set; }
        public string DevicePath { get; set; }

        internal override string LineKey => "usb:" + DeviceId;
        protected override string Kind => "Usb";

        protected override IEnumerable<KeyValuePair<string, string>> Fields()
        {
            yield return new KeyValuePair<string, string>("DeviceId", DeviceId);
            yield return new KeyValuePair<string, string>("DevicePath", DevicePath);
        }

        protected override void Read(IDictionary<string, string> fields)
        {
            DeviceId = Get(fields, "DeviceId");
            DevicePath = Get(fields, "DevicePath");
        }
    }
}

namespace Knx.Bus.Common.DataSecurity
{
    /// <summary>Group communication security of a bus: the keyring it came from and the sequence counters per device.
    /// The stand-in does not read the keyring's keys; counters are saved as "address=counter" lines.</summary>
    public class GroupCommunicationSecurity
    {
        private readonly Dictionary<string, long> counters = new Dictionary<string, long>();

        public string KeyringFile { get; private set; }

        public static GroupCommunicationSecurity Load(string keyringFile, SecureString password)
        {
            if (!File.Exists(keyringFile)) throw new FileNotFoundException("Keyring not found", keyringFile);
            return new GroupCommunicationSecurity { KeyringFile = keyringFile };
        }

        public void SaveDeviceSequenceCounters(string file, SecureString password)
        {
            lock (counters)
            {
                File.WriteAllLines(file, counters.Select(c => c.Key + "=" + c.Value));
            }
        }

        public void LoadDeviceSequenceCounters(string file, SecureString password)
        {
            lock (counters)
            {
                counters.Clear();
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) counters[line.Substring(0, eq)] = long.Parse(line.Substring(eq + 1));
                }
            }
        }
    }
}
