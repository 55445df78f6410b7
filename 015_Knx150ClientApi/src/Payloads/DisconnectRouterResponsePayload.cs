/*
 * Reports only whether the router disconnect succeeded, with no error text.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads
{
    public class DisconnectRouterResponsePayload : Payload
    {
        [JsonProperty]
        public bool Success { get; set; }
    }
}
