/*
 * Maps a service description to and from JSON with Newtonsoft.Json. A ServiceDescriptor holds
 * protocol version, type, name, path prefix and an array of ServiceEndpoint objects. Each endpoint
 * has a path, an HTTP method and an array of ResponseModel entries, and each entry holds a key, a
 * value type and an archive interval. PollTime, BaseURL and LastPoll are marked JsonIgnore, so
 * they are never read from or written to JSON and must be set in code.
 */
using System;

public sealed class ServiceDescriptor
{

    /// <summary>
    /// JSON cannot set this value, so it stays at 1000 unless code assigns another.
    /// </summary>
    private int _PollTime = 1000;

    [Newtonsoft.Json.JsonIgnore]
    public int PollTime
    {
        get
        {
            return _PollTime;
        }
        set
        {
            _PollTime = value;
        }
    }

    private string _BaseURL;

    [Newtonsoft.Json.JsonIgnore]
    public string BaseURL
    {
        get
        {
            return _BaseURL;
        }
        set
        {
            _BaseURL = value;
        }
    }

    private string _ProtocolVersion;

    [Newtonsoft.Json.JsonProperty]
    public string ProtocolVersion
    {
        get
        {
            return _ProtocolVersion;
        }
        set
        {
            _ProtocolVersion = value;
        }
    }

    private string _Type;

    [Newtonsoft.Json.JsonProperty]
    public string Type
    {
        get
        {
            return _Type;
        }
        set
        {
            _Type = value;
        }
    }

    private string _Name;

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

    private string _PathPrefix;

    [Newtonsoft.Json.JsonProperty]
    public string PathPrefix
    {
        get
        {
            return _PathPrefix;
        }
        set
        {
            _PathPrefix = value;
        }
    }


    /// <summary>
    /// There is no default, so this is null when the JSON has no Objects member.
    /// </summary>
    private ServiceEndpoint[] _Objects;

    [Newtonsoft.Json.JsonProperty]
    public ServiceEndpoint[] Objects 
    {
        get
        {
            return _Objects;
        }
        set
        {
            _Objects = value;
        }
    }
}

/// <summary>
/// Describes one endpoint of a service: its path, HTTP method and the response entries expected
/// from it.
/// </summary>
public sealed class ServiceEndpoint
{
    private string _Path;

    [Newtonsoft.Json.JsonProperty]
    public string Path
    {
        get
        {
            return _Path;
        }
        set
        {
            _Path = value;
        }
    }

    private ResponseModel[] _ResponseModels;

    [Newtonsoft.Json.JsonProperty]
    public ResponseModel[] ResponseModels
    {
        get
        {
            return _ResponseModels;
        }
        set
        {
            _ResponseModels = value;
        }
    }

    private string _HttpMethod;

    [Newtonsoft.Json.JsonProperty]
    public string HttpMethod
    {
        get
        {
            return _HttpMethod;
        }
        set
        {
            _HttpMethod = value;
        }
    }

    /// <summary>
    /// Stays DateTime.MinValue until code first assigns it.
    /// </summary>
    private DateTime _LastPoll;

    [Newtonsoft.Json.JsonIgnore]
    public DateTime LastPoll
    {
        get
        {
            return _LastPoll;
        }
        set
        {
            _LastPoll = value;
        }
    }
}


/// <summary>
/// Describes one entry in an endpoint's response by key, value type and archive interval.
/// </summary>
public sealed class ResponseModel
{
    private string _Key;

    [Newtonsoft.Json.JsonProperty]
    public string Key
    {
        get
        {
            return _Key;
        }
        set
        {
            _Key = value;

        }
    }

    private string _ValueType;

    [Newtonsoft.Json.JsonProperty]
    public string ValueType
    {
        get 
        {
            return _ValueType;
        }
        set
        {
            _ValueType = value;
        }
    }

    private int _ArchiveInterval = 0;

    /// <summary>
    /// An int is never null, so serialization always writes it; when reading, a JSON null is
    /// skipped and the field keeps 0.
    /// </summary>
    [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public int ArchiveInterval
    {
        get
        {
            return _ArchiveInterval;
        }
        set
        {
            _ArchiveInterval = value;
        }
    }
}
