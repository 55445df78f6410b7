using System.Net.WebSockets;

namespace KnxConsole150.Websocket.Events
{
    class MessageReceivedEventArgs
    {
        private string message;
        private WebSocket webSocket;
        internal MessageReceivedEventArgs(WebSocket webSocket, string message)
        {
            this.webSocket = webSocket;
            this.message = message;
        }

        internal string Message { get { return message; } }
        internal WebSocket WebSocket { get { return webSocket; } }
    }
}
