/*
 * Returns client names and EmptyQueuesOnLogin flags as two separate lists rather than as Client
 * objects.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class GetClientsResponsePayload : Payload
    {
        [JsonProperty]
        public List<string> Names { get; set; }

        [JsonProperty]
        public List<bool> EmptyQueuesOnLogin { get; set; }
    }
}
