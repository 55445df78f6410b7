/*
 * Credentials built by MessageFactory.createConnect for a Connect message.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads
{
    public class ConnectPayload : Payload
    {
        [JsonProperty]
        public string Name { get; set; } // Username

        [JsonProperty]
        public string Password { get; set; }

    }
}
