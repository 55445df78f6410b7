using Newtonsoft.Json;
using System;

/// <summary>
/// The ID lets a response be matched to its request.
/// </summary>
public sealed class MessageEnvelope
{
	[JsonProperty]
	public Guid MessageID { get; set; }


	/// <summary>
	/// Describes the message type.
	/// </summary>
	[JsonProperty]
	public string MessageType { get; set; }


	/// <summary>
	/// Contains the actual message data.
	/// </summary>
	[JsonProperty]
	public MessagePayload Payload { get; set; }
}
