/// <summary>
/// Empty base type for MessageEnvelope.Payload that declares no members.
/// </summary>
public class MessagePayload { }
