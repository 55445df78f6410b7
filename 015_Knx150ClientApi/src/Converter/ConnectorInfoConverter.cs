/*
 * Turns JSON into the ConnectorInfo type family by choosing the concrete subclass from the
 * "ConnectorType" property and then filling it through the serializer; writing is left to default
 * serialization.
 */
using Knx150ClientApi.FalconModels.ConnectorInfo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Knx150ClientApi.Converter
{
    public class ConnectorInfoConverter : JsonConverter
    {
        /// <summary>
        /// Returning false means Newtonsoft serializes ConnectorInfo normally, so WriteJson is not
        /// called for it.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ConnectorInfo);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            JObject jsonObject = JObject.Load(reader);
            // A missing property yields null here, which TryParse rejects, so the method throws.
            string type = jsonObject["ConnectorType"]?.ToString();

            ConnectorInfo objectFromDataRepresentation = null;
            // Parsing is case-sensitive; a parsed value other than the four listed keeps the base
            // ConnectorInfo.
            if (Enum.TryParse(type, out ConnectorInfoType connectorType))
            {
                objectFromDataRepresentation = new ConnectorInfo();
                if (connectorType == ConnectorInfoType.IpRouting)
                    objectFromDataRepresentation = new IpRoutingConnectorInfo();
                else if (connectorType == ConnectorInfoType.IpTunneling)
                    objectFromDataRepresentation = new IpTunnelingConnectorInfo();
                else if (connectorType == ConnectorInfoType.Usb)
                    objectFromDataRepresentation = new UsbConnectorInfo();
                else if (connectorType == ConnectorInfoType.IpSecure)
                    objectFromDataRepresentation = new IpSecureConnectorInfo();

                // JObject.Load has already consumed the original reader, so a fresh reader over
                // the buffered object supplies the properties.
                serializer.Populate(jsonObject.CreateReader(), objectFromDataRepresentation);
            }
            else
            {
                throw new InvalidCastException($"type unknown");
            }
            return objectFromDataRepresentation;
        }
    }
}
