using System;
using System.Net.WebSockets;

namespace WelviTec.Events
{
    public class WebsocketClosedEventArgs : EventArgs
    {
        /// <summary>
        /// Maybe null if Socket is Aborted
        /// </summary>
        public WebSocketCloseStatus? Status { get; set; }
        /// <summary>
        /// Set to the text passed to Disconnect when the client closes an open socket.
        /// </summary>
        public string StatusDescription { get; set; }

        public WebsocketClosedEventArgs() { }

    }
}
