/*
 * Holds a server's IP address and port as strings, with no parsing or validation; ConnectionConfig
 * derives from it.
 */
using System.Net.Sockets;

class ServerAddress
{
    private string _IPAdress; 

    /// <summary>
    /// The port is kept as a string, so callers must convert it to a number before use.
    /// </summary>
    private string _Port;

    public string IPAdress
    {
        get
        {
            return _IPAdress;
        }
        set
        {
            _IPAdress = value;
        }
    }

    public string Port
    {
        get
        {
            return _Port;
        }
        set
        {
            _Port = value;
        }
    }
}
