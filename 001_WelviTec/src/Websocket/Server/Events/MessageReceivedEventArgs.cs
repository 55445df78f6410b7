/*
 * Pairs received message text with the server-side WebSocket it arrived on; the constructor sets
 * both values once, and they can only be read afterwards.
 */
using System.Net.WebSockets;

namespace WelviTec.Websocket.Server.Events
{
    public class MessageReceivedEventArgs
    {
        string message;

        WebSocket webSocket;

        public string Message
        {
            get { return message; }
        }

        public WebSocket WebSocket
        {
            get { return webSocket; }
        }
        
        public MessageReceivedEventArgs(WebSocket webSocket, string message)
        {
            this.webSocket = webSocket;
            this.message = message;
        }
    }
}
