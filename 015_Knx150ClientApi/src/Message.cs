/*
 * Message envelope holding an ID, a type name matching MessageTypes, a Payload and a UTC timestamp
 * that the constructor presets to now.
 */
using System;
using Newtonsoft.Json;
using Knx150ClientApi.Payloads;

namespace Knx150ClientApi
{
    public class Message
    {
        public Message()
        {
            Time = DateTime.UtcNow;
        }

        [JsonProperty]
        public Guid MessageID { get; set; }

        [JsonProperty]
        public string MessageType { get; set; }

        [JsonProperty]
        public Payload Payload { get; set; }

        [JsonProperty]
        public DateTime Time { get; set; }
    }
}
