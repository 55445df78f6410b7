using Newtonsoft.Json;

/// <summary>
/// Provides device meta data.
/// </summary>
sealed class DeviceInfo
{
	/// <summary>
	/// Device name
	/// </summary>
	[JsonProperty("deviceName")]
	public string DeviceName { get; set; }


	/// <summary>
	/// The name of the manufacturer for this device.
	/// </summary>
	[JsonProperty("manufacturerName")]
	public string ManufacturerName { get; set; }
}
