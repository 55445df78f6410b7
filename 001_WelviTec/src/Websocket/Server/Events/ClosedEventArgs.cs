/*
 * Event data naming the server-side WebSocket that closed; the constructor sets it once, and it
 * can only be read afterwards.
 */
using System;
using System.Net.WebSockets;

namespace WelviTec.Websocket.Server.Events
{
    public class ClosedEventArgs : EventArgs
    {
        WebSocket closedWebSocket;

        public WebSocket ClosedWebSocket
        {
            get { return closedWebSocket; }
        }

        public ClosedEventArgs(WebSocket closedWebSocket)
        {
            this.closedWebSocket = closedWebSocket;
        }
    }
}
