using KnxConsole150.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace KnxConsole150.Queue_Management
{
    /// <summary>
    /// Thread that services all RouterRXQ and forwards the messages to destined clients
    /// </summary>
    internal class RXRouterToRXClientThread
    {
        private static List<Queue<QueueMessages.RouterQueueMessage>> qf;
        /// <summary>
        /// Used to refresh subscription messages
        /// </summary>
        internal static bool refresh = false;


        /// <summary>
        /// Thread that services all RouterRXQ and forwards the messages to destined clients
        /// </summary>
        internal static void RXRouterToRXClient()
        {
            while (QueueManagement.QueueThreadsRunning)
            {
                // The index k pairs each queue with its router id in this one snapshot.
                var routerEntries = QueueManagement.RouterRXQs.ToArray();
                var routerQueues = routerEntries.Select(e => e.Value).ToList();
                for (int k = 0; k < routerQueues.Count; k++)
                {
                    // Only one message per router queue is taken on each pass, so a busy router
                    // cannot hold up the others. The flag is checked again so a stop takes effect
                    // partway through a pass.
                    if (routerQueues[k].Count != 0 && QueueManagement.QueueThreadsRunning)
                    {
                        QueueMessages.RouterQueueMessage routerQueueMessage;
                        routerQueues[k].TryDequeue(out routerQueueMessage);
                        Guid routerID = routerEntries[k].Key;
                        // Subscriptions are read for every message, so a subscription change
                        // applies from the next message on.
                        List<string> clients = GetClientsForRouters(routerID);
                        // This single instance is put into every subscribed client's queue, so all
                        // of them share the same object.
                        QueueMessages.RouterSendMessage routerSendMessage = new QueueMessages.RouterSendMessage();
                        routerSendMessage.MessageID = routerQueueMessage.MessageID;
                        routerSendMessage.RouterID = routerID;
                        routerSendMessage.Time = routerQueueMessage.Time;
                        routerSendMessage.Message = routerQueueMessage.Message;
                        foreach (string clientName in clients)
                        {
                            // A failure for one client is logged, and the loop still delivers to
                            // the remaining clients.
                            try
                            {
                                QueueManagement.ClientRXQs[clientName].Enqueue(routerSendMessage);
                            }
                            catch (Exception ex)
                            {
                                string exceptionJson = Logging.getJsonForException(ex).ToString();
                                QueueManagement.AddExceptionMessageToDB(exceptionJson, StringDecryptor.Get(422665532), StringDecryptor.Get(422665477), 53);
                                ConsoleWrapper.WriteException(exceptionJson);
                            }
                        }
                    }
                }
                // The pause stops the loop from spinning on empty queues. It also limits each
                // router to about one message per 10 ms pass.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Returns all clients for destined router
        /// </summary>
        /// <param name="RouterID">The router that messages are received from</param>
        /// <returns></returns>
        internal static List<string> GetClientsForRouters(Guid RouterID)
        {
            return QueueManagement.GetSubscriptions(RouterID);
        }
    }
}
