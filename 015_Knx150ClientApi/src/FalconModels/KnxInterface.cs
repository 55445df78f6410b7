/*
 * Describes one KNX interface as exchanged in messages: identity, connection settings for IP,
 * secure and USB links, runtime state and an optional typed ConnectorInfo. Most attributed
 * properties are left out of JSON when null, while ID and IndividualAddress carry no null rule of
 * their own. Nullable bools and ints let a sender leave a setting unset.
 */
using Knx150ClientApi.FalconModels.ConnectorInfo;
using Knx150ClientApi.Models;
using Newtonsoft.Json;
using System;

namespace Knx150ClientApi.FalconModels
{
    public class KnxInterface
    {
        [JsonProperty]
        public Guid ID { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string HardwareID { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ConnectionString { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Passphrase { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string KeyRingName { get; set; }

        /// <summary>
        /// A bool is never null, so the Ignore rule never drops this value and false is written
        /// too; the same holds for the next two properties.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool LogAllCommunication { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool ConnectOnAppStart { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool IsConnected { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BusConnectionDetail ConnectionState { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? UseNat { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string IPAddress { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public short? IPPort { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string LocalAddress { get; set; }

        [JsonProperty]
        public string IndividualAddress { get; set; }

        /// <summary>
        /// The slot is a plain string here, unlike the TunnelingSlot object on IpConnectorInfo.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SlotToConnect { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? ExistsInDatabase { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? SupportsSecure { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? ReconnectTimeout { get; set; }

        /// <summary>
        /// Serialized through ConnectorInfoConverter, which the ConnectorInfo class names in its
        /// JsonConverter attribute.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ConnectorInfo.ConnectorInfo ConnectorInfo { get; set; }

        /// <summary>
        /// These properties have no JsonProperty attribute but still serialize under Newtonsoft's
        /// default opt-out rules, using the serializer's default null handling.
        /// </summary>
        public string KeyRingPassword { get; set; }
        public InterfaceType InterfaceType { get; set; }
        public string MulticastAddress { get; set; }
        public string UsbDeviceID { get; set; }
        public string UsbDevicePath { get; set; }
    }
}
