/*
 * Routers the client is subscribed to, answering the payload-less GetSubscriptionsRequest.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class GetSubscriptionsResponsePayload : Payload
    {
        [JsonProperty]
        public List<KnxInterface> Routers { get; set; }
    }
}
