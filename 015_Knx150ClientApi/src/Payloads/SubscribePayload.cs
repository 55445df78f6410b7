/*
 * Routers to subscribe to; the constructor creates an empty list, but createSubscribe then
 * replaces it with the caller's list, so a null argument leaves Routers null.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads
{
    public class SubscribePayload : Payload
    {
        [JsonProperty]
        public List<KnxInterface> Routers { get; set; }

        public SubscribePayload()
        {
            Routers = new List<KnxInterface>();
        }
    }
}
