using System;
using System.Net.WebSockets;

namespace KnxConsole150.Websocket.Events
{
    class ClosedEventArgs : EventArgs
    {

        WebSocket webSocket;
        internal ClosedEventArgs(WebSocket closedWebSocket)
        {
            webSocket = closedWebSocket;
        }

        internal WebSocket ClosedWebSocket { get { return this.webSocket; } }
    }
}
