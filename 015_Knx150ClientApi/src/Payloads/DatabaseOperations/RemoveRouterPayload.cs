/*
 * Carries the whole KnxInterface of the router entry to remove.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class RemoveRouterPayload : Payload
    {
        [JsonProperty]
        public KnxInterface Router { get; set; }
    }
}
