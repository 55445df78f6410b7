/*
 * Base for IP connectors, holding the list of tunneling slots and the chosen slot, which is
 * serialized under the JSON name TunnelingSlot; a null value is written for either one.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Knx150ClientApi.FalconModels.ConnectorInfo
{
    public class IpConnectorInfo : ConnectorInfo
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public List<TunnelingSlot> TunnelingSlots { get; set; }

        [JsonProperty("TunnelingSlot", NullValueHandling = NullValueHandling.Include)]
        public TunnelingSlot SlotToConnect { get; set; }

    }
}
