/*
 * Base connector description whose JSON conversion goes through ConnectorInfoConverter, carrying
 * the connector type that the subclasses extend.
 */
using Knx150ClientApi.Converter;
using Newtonsoft.Json;

namespace Knx150ClientApi.FalconModels.ConnectorInfo
{
    [JsonConverter(typeof(ConnectorInfoConverter))]
    public class ConnectorInfo
    {
        [JsonProperty]
        public ConnectorInfoType ConnectorType { get; set; }
    }
}
