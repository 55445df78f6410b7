/*
 * USB connector identified by a device ID and a device path, both using the serializer's default
 * null handling.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.FalconModels.ConnectorInfo
{
    public class UsbConnectorInfo : ConnectorInfo
    {
        [JsonProperty]
        public string DeviceId { get; set; }

        [JsonProperty]
        public string DevicePath { get; set; }
    }
}
