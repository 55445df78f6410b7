/// <summary>
/// Connection settings: a poll interval, an access data string and a base URI, plus the IP address
/// and port inherited from ServerAddress. All are plain get/set properties with no validation.
/// </summary>
internal sealed class ConnectionConfig : ServerAddress
{
    private int _PollInterval;

    private string _AccessData;

    private string _BaseUri;

    public int PollInterval
    {
        get
        {
            return _PollInterval;
        }
        set
        {
            _PollInterval = value;
        }
    }

    public string AccessData
    {
        get
        {
            return _AccessData;
        }
        set
        {
            _AccessData = value;
        }
    }

    public string BaseUri
    {
        get
        {
            return _BaseUri;
        }
        set
        {
            _BaseUri = value;
        }
    }
}
