using Newtonsoft.Json;

/// <summary>
/// The timestamp is kept as a string, so its format is whatever the producer wrote.
/// </summary>
public sealed class AggregatedValue
{
	/// <summary>
	/// Date when the values was registered.
	/// </summary>
	[JsonProperty("timestamp")]
	public string Timestamp { get; set; }


	/// <summary>
	/// Total count.
	/// </summary>
	[JsonProperty("count")]
	public int TotalCount { get; set; }


	/// <summary>
	/// The value registered at this time point.
	/// </summary>
	[JsonProperty("value")]
	public float Value { get; set; }
}
