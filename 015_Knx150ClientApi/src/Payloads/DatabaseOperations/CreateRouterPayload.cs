/*
 * Wraps one KnxInterface to be created as a router entry.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class CreateRouterPayload : Payload
    {
        [JsonProperty]
        public KnxInterface Router { get; set; }
    }
}
