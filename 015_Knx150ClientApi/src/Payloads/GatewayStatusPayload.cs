/*
 * Gateway status with a text message; StringEnumConverter writes Type as its enum name rather than
 * its number.
 */
using Knx150ClientApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Knx150ClientApi.Payloads
{
    public class GatewayStatusPayload : Payload
    {
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public StatusType Type { get; set; }

        [JsonProperty]
        public string StatusMessage { get; set; }
    }
}
