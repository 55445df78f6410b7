/*
 * Data for creating a client account: a name, a password and the EmptyQueuesOnLogin flag.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class CreateClientPayload : Payload
    {
        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public string Password { get; set; }

        [JsonProperty]
        public bool EmptyQueuesOnLogin { get; set; }

    }
}
