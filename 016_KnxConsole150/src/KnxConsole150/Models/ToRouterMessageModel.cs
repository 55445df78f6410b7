using Knx.Bus.Common;
using Knx150ClientApi.Models;
using Newtonsoft.Json;
using System;

namespace KnxConsole150.Models
{
    /// <summary>
    /// message model for API 3.0 outgoing messages.
    /// All properties are internally and therefor visible for DataContractSerializer but not for JsonSerializer.
    /// In order to deserialize correctly declare all properties with JsonPropertyAttribute in addition.
    /// </summary>
    internal class ToRouterMessageModel
    {
        /// <summary>
        /// A device discovery notice sets only KNXMessageType, so Value and GroupAdress stay null
        /// and Priority keeps its default.
        /// </summary>
        public ToRouterMessageModel()
        {
        }

        [JsonProperty]
        internal KNXMessageType KNXMessageType { get; set; }

        /// <summary>
        /// Json.NET writes a byte array as base64 text.
        /// </summary>
        [JsonProperty]
        internal byte[] Value { get; set; }

        [JsonProperty]
        internal RouterValueType ValueType { get; set; }

        //InformationServerItem.MessageFrame.cemi.dest -> group addr.
        [JsonProperty]
        internal string GroupAdress { get; set; }

        [JsonProperty]
        internal Priority Priority { get; set; }
    }
}
