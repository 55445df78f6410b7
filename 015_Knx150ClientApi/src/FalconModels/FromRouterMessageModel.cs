/*
 * Describes one message received from a router: group and individual addresses, flags for the kind
 * of telegram, priority and raw value, plus fields reporting the bus connection state.
 */
using Knx150ClientApi.Payloads;
using Newtonsoft.Json;

namespace Knx150ClientApi.FalconModels
{
    public class FromRouterMessageModel
    {
        /// <summary>
        /// The JSON key is the property name exactly as written, GroupAdress.
        /// </summary>
        [JsonProperty]
        public string GroupAdress { get; set; }

        [JsonProperty]
        public string IndividualAdress { get; set; }

        [JsonProperty]
        public bool IsConfirmation { get; set; }

        [JsonProperty]
        public bool IsConfirmationError { get; set; }

        [JsonProperty]
        public bool IsRead { get; set; }

        [JsonProperty]
        public bool IsResponse { get; set; }

        [JsonProperty]
        public bool IsSecure { get; set; }

        [JsonProperty]
        public bool IsWrite { get; set; }

        [JsonProperty]
        public Priority Priority { get; set; }

        /// <summary>
        /// Newtonsoft.Json writes a byte array as a base64 string and reads it back the same way.
        /// </summary>
        [JsonProperty]
        public byte[] Value { get; set; }

        [JsonProperty]
        public BusConnectionStatus ConnectionState { get; set; }

        [JsonProperty]
        public BusConnectionDetail CommunicationCheckResult { get; set; }

        [JsonProperty]
        public bool IsConnectionState { get; set; }

    }
}
