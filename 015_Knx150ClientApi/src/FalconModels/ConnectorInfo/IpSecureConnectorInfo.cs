/*
 * Secure IP connector derived directly from ConnectorInfo rather than IpConnectorInfo; it carries
 * a key ring name, a key ring password and one tunneling slot, each left out of JSON when null.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.FalconModels.ConnectorInfo
{
    public class IpSecureConnectorInfo : ConnectorInfo
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string KeyRingName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string KeyRingPassword { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public TunnelingSlot TunnelingSlot { get; set; }
    }
}
