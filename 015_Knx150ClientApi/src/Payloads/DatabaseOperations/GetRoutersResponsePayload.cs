/*
 * Router interfaces returned for a router query, as full KnxInterface objects.
 */
using System.Collections.Generic;
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class GetRoutersResponsePayload : Payload
    {
        [JsonProperty]
        public List<KnxInterface> Routers { get; set; }
    }
}
