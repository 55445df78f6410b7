using Knx.Bus.Common;
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;

namespace KnxConsole150.Models
{
    /// <summary>
    /// message model for API 3.0 incomming messages.
    /// All properties are internally and therefor visible for DataContractSerializer but not for  JsonSerializer.
    /// In order to deserialize correctly declare all properties with the property attribute in addition.
    /// </summary>
    internal class FromRouterMessageModel
    {
        /// <summary>
        /// The parameterless constructor lets the serializers create the object before setting its
        /// internal properties.
        /// </summary>
        public FromRouterMessageModel()
        {
        }

        //InformationServerItem.MessageFrame.addinfo.sfield -> value
        //InformationServerItem.MessageFrame.cemi.dest -> group addr.
        [JsonProperty]
        internal string GroupAdress { get; set; }

        //InformationServerItem.MessageFrame.cemi.src -> individual addr.
        [JsonProperty]
        internal string IndividualAdress { get; set; }

        [JsonProperty]
        internal bool IsConfirmation { get; set; }

        [JsonProperty]
        internal bool IsRead { get; set; }

        [JsonProperty]
        internal bool IsResponse { get; set; }

        [JsonProperty]
        internal bool IsSecure { get; set; }

        [JsonProperty]
        internal bool IsWrite { get; set; }

        /// <summary>
        /// Json.NET writes enum values as numbers unless a converter is configured.
        /// </summary>
        [JsonProperty]
        internal Priority Priority { get; set; }

        /// <summary>
        /// Raw value bytes. Json.NET writes a byte array as base64 text and reads it back the same
        /// way.
        /// </summary>
        [JsonProperty]
        internal byte[] Value { get; set; }

        [JsonProperty]
        internal Knx.Bus.Common.BusConnectionStatus ConnectionState { get; set; }

        [JsonProperty]
        internal BusConnectionDetail CommunicationCheckResult { get; set; }

        [JsonProperty]
        internal bool IsConnectionState { get; set; }
    }
}
