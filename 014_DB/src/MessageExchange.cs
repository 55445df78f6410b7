/*
 * A MessagePayload subclass holding three strings: request text, response text and a UDP message.
 * It has only a parameterless constructor and plain properties, so all three start null until
 * assigned.
 */
using System.Net.Sockets;


internal sealed class MessageExchange : MessagePayload
{
    public MessageExchange() { }

    private string _Request;
    private string _Response;
    private string _UDPMessage;
    public string Request
    {
        get
        {
            return _Request;
        }
        set
        {
            _Request = value;
        }
    }

    public string Response
    {
        get
        {
            return _Response;
        }
        set
        {
            _Response = value;
        }
    }

    public string UDPMessage
    {
        get
        {
            return _UDPMessage;
        }
        set
        {
            _UDPMessage = value;
        }
    }
}
