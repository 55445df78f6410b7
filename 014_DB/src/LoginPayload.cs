/// <summary>
/// A MessagePayload subclass that carries a name and a password. Both are marked JsonProperty, so
/// Newtonsoft.Json reads and writes them, and the password is kept exactly as given.
/// </summary>
public sealed class LoginPayload : MessagePayload
{
    private string _Name;
    private string _Password;

    [Newtonsoft.Json.JsonProperty]
    public string Name
    {
        get
        {
            return _Name;
        }
        set
        {
            _Name = value;
        }
    }

    [Newtonsoft.Json.JsonProperty]
    public string Password
    {
        get
        {
            return _Password;
        }
        set
        {
            _Password = value;
        }
    }
}
