/*
 * IP connector that adds a multicast address, left out of JSON when null.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.FalconModels.ConnectorInfo
{
    public class IpRoutingConnectorInfo : IpConnectorInfo
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string MulticastAddress { get; set; }
    }
}
