/*
 * Identifies the client account to remove by its name.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class RemoveClientPayload : Payload
    {
        [JsonProperty]
        public string Name { get; set; }
    }
}
