/*
 * One batch of discovered routers; LastResponse marks the final batch, so an answer may span
 * several messages.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads
{
    public class DiscoveryResponsePayload : Payload
    {
        [JsonProperty]
        public List<KnxInterface> Routers { get; set; }

        [JsonProperty]
        public bool LastResponse { get; set; }
    }
}
