using System;
using System.Collections.Generic;
using Knx150ClientApi.FalconModels;

namespace KnxConsole150.Queue_Management{
    /// <summary>
    /// QueueMessages contains all messages types that can exist in the Queues
    /// </summary>
    internal class QueueMessages
    {
        /// <summary>
        /// Message received from a client and going to be forwarded to one or many routers. The RouterIDs variable contains a list of destination routers
        /// </summary>
        internal class ClientQueueMessage
        {
            /// <summary>
            /// Identifies the message; the relay threads copy it unchanged into every message
            /// forwarded from this one.
            /// </summary>
            internal Guid MessageID;
            /// <summary>
            /// Every router in this list receives the same message. An empty list means the message
            /// is dequeued and forwarded nowhere.
            /// </summary>
            internal List<Guid> RouterIDs;
            internal DateTime Time;
            internal ToRouterMessageModel Message;
        }

        /// <summary>
        /// Contains a message that was received from a client, that will be forwarded to a queue belonging to a destined router
        /// Adds the ClientName to a message
        /// </summary>
        internal class ClientSendMessage
        {
            internal Guid MessageID;
            /// <summary>
            /// Filled from the ClientTXQs key the message was dequeued from, so each router can
            /// tell which client sent it.
            /// </summary>
            internal string ClientName;
            internal DateTime Time;
            internal ToRouterMessageModel Message;
        }

        /// <summary>
        /// Message received from a router that belongs to a bus
        /// </summary>
        internal class RouterQueueMessage
        {
            internal Guid MessageID;
            internal DateTime Time;
            internal FromRouterMessageModel Message;
        }

        /// <summary>
        /// Message received from a router that shall be forwarded to client(s)
        /// </summary>
        internal class RouterSendMessage
        {
            internal Guid MessageID;
            /// <summary>
            /// Filled from the RouterRXQs key the message was dequeued from, so each client can
            /// tell which router sent it.
            /// </summary>
            internal Guid RouterID;
            internal DateTime Time;
            internal FromRouterMessageModel Message;
        }

        /// <summary>
        /// QueueMessages contains all messages types that can exist in the Queues
        /// </summary>
        public QueueMessages()
        {
        }
    }
}
