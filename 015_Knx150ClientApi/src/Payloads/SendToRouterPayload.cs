/*
 * A telegram as an untyped JObject plus the routers it goes to; createSendToRouter fills both
 * fields.
 */
using System.Collections.Generic;
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Knx150ClientApi.Payloads
{
    public class SendToRouterPayload : Payload
    {
        [JsonProperty]
        public List<KnxInterface> Routers { get; set; }

        [JsonProperty]
        public JObject Message { get; set; }
    }
}
