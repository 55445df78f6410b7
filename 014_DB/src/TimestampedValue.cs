using Newtonsoft.Json;
using System;

/// <summary>
/// One archived reading, serialized with lowercase JSON names.
/// </summary>
public sealed class TimestampedValue
{
	/// <summary>
	/// Date of when the values was registered.
	/// </summary>
	[JsonProperty("timestamp")]
	public DateTime Timestamp { get; set; }


	/// <summary>
	/// The value registered at this time point.
	/// </summary>
	[JsonProperty("value")]
	public float Value { get; set; }
}
