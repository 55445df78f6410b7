/*
 * Carries a websocket's new connection state to subscribers of state-change events.
 */
using System;
using System.Net.WebSockets;

namespace WelviTec.Events
{
    public class WebsocketStateChangedEventArgs : EventArgs
    {
        public WebSocketState State { get; set; }

        public WebsocketStateChangedEventArgs() { }
    }
}
