/*
 * Describes one telegram to send to a router: the message kind, the raw value bytes with their
 * value type, the target group address and the priority.
 */
using Newtonsoft.Json;
using System;

namespace Knx150ClientApi.FalconModels
{
    public class ToRouterMessageModel
    {
        [JsonProperty]
        public KNXMessageType KNXMessageType { get; set; }

        [JsonProperty]
        public byte[] Value { get; set; }

        [JsonProperty]
        public RouterValueType ValueType { get; set; }

        [JsonProperty]
        public string GroupAdress { get; set; }

        [JsonProperty]
        public Priority Priority { get; set; }
    }
}
