/*
 * Requests router interfaces by string ID, or all of them, with a Discover flag; the IDs are
 * strings although KnxInterface.ID is a Guid.
 */
using System.Collections.Generic;
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class GetRoutersRequestPayload : Payload
    {
        [JsonProperty]
        public List<string> IDs { get; set; }

        [JsonProperty]
        public bool GetAll { get; set; }

        [JsonProperty]
        public bool Discover { get; set; }

    }
}
