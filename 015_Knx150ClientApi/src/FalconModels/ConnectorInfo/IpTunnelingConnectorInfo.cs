/*
 * IP connector adding a target address and port; Port is nullable, so an unset port is left out of
 * JSON.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.FalconModels.ConnectorInfo
{
    public class IpTunnelingConnectorInfo : IpConnectorInfo
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string IpAddress { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ushort? Port { get; set; }
    }
}
