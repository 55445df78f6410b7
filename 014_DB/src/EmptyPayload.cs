/// <summary>
/// A MessagePayload subclass with no members of its own; the constructor only calls the base
/// constructor.
/// </summary>
public sealed class EmptyPayload : MessagePayload
{
    public EmptyPayload() : base()
    {

    }
}
