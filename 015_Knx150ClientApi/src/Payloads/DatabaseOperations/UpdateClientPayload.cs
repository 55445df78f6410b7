/*
 * Changes an existing client found by OldName; NewPassword is dropped from JSON when null, but the
 * bool flag is always written.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class UpdateClientPayload : Payload
    {
        [JsonProperty]
        public string OldName { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string NewPassword { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool EmptyQueuesOnLogin { get; set; }

    }
}
