/*
 * Generic success flag with an error text that is left out of JSON when null.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads
{
    public class ConfirmationPayload : Payload
    {
        [JsonProperty]
        public bool Success { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorMessage { get; set; }
    }
}
