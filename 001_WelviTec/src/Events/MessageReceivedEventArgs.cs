/*
 * Carries a received text message to event subscribers as a settable string.
 */
using System;

namespace WelviTec.Events
{
    public class MessageReceivedEventArgs : EventArgs
    {
        public string Message { get; set; }

        public MessageReceivedEventArgs() { }
    }
}
