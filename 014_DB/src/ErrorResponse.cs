/// <summary>
/// A MessagePayload subclass that carries one error message string, which can be set and read
/// without checks.
/// </summary>
internal sealed class ErrorResponse : MessagePayload
{
    private string _ErrorMessage;

    public string ErrorMessage
    {
        get
        {
            return _ErrorMessage;
        }

        set
        {
            _ErrorMessage = value;
        }
    }
}
