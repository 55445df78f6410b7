/*
 * Delivers one message from a router: the source interface, a timestamp and the telegram or
 * connection state details.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using System;

namespace Knx150ClientApi.Payloads
{
    public class ReceiveFromRouterPayload : Payload
    {
        [JsonProperty]
        public KnxInterface Router { get; set; }

        [JsonProperty]
        public DateTime Time { get; set; }

        [JsonProperty]
        public FromRouterMessageModel Message { get; set;}
    }
}
