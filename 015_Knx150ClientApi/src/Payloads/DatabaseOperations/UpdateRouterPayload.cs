/*
 * Carries the router entry both before and after the change, as two full KnxInterface objects.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class UpdateRouterPayload : Payload
    {
        [JsonProperty]
        public KnxInterface OldRouter { get; set; }

        [JsonProperty]
        public KnxInterface NewRouter { get; set; }
    }
}
