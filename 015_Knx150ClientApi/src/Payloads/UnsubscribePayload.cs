/*
 * Routers to unsubscribe from; createUnsubscribe replaces the empty list made by the constructor
 * with the caller's list, null included.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads
{
    public class UnsubscribePayload : Payload
    {
        [JsonProperty]
        public List<KnxInterface> Routers { get; set; }

        public UnsubscribePayload()
        {
            Routers = new List<KnxInterface>();
        }
    }
}
