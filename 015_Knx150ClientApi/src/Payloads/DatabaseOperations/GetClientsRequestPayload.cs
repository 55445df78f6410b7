/*
 * Requests clients by name, or all of them through the GetAll flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class GetClientsRequestPayload : Payload
    {
        [JsonProperty]
        public List<string> Names { get; set; }

        [JsonProperty]
        public bool GetAll { get; set; }
    }
}
