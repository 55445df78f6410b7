/*
 * Asks to connect the router interface identified by this Guid.
 */
using System;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads
{
    public class ConnectRouterRequestPayload : Payload
    {
        [JsonProperty]
        public Guid ID { get; set; }
    }
}
