/*
 * Moves messages that clients queued for sending onto the send queues of the routers they name, in
 * a polling loop that runs until QueueManagement.QueueThreadsRunning turns false. Each pass takes
 * a snapshot of ClientTXQs, takes at most one message from each non-empty client queue, tags it
 * with the owning client's name and enqueues the same ClientSendMessage object on every router
 * queue in RouterTXQs that the message lists.
 */
using KnxConsole150.Helper;
using System;
using System.Linq;
using System.Threading;

namespace KnxConsole150.Queue_Management
{
    /// <summary>
    /// Forwards the messages from ClientTXQs to RouterTXQs
    /// </summary>
    internal class TXClientToTXRouterThread
    {
        /// <summary>
        /// Forwards the messages from ClientTXQs to RouterTXQs
        /// </summary>
        internal static void TXClientToTXRouter()
        {
            while (QueueManagement.QueueThreadsRunning)
            {
                // Working on a snapshot keeps the entry list fixed for this pass; changes to
                // ClientTXQs show up on the next pass.
                var clientEntries = QueueManagement.ClientTXQs.ToArray();
                var clientQueues = clientEntries.Select(e => e.Value).ToList();
                for (int k = 0; k < clientQueues.Count; k++)
                {
                    // Rechecking the running flag ends the pass early once shutdown starts,
                    // leaving the remaining messages in their queues.
                    if (clientQueues[k].Count != 0 && QueueManagement.QueueThreadsRunning)
                    {
                        QueueMessages.ClientQueueMessage clientQueueMessage;
                        clientQueues[k].TryDequeue(out clientQueueMessage);
                        // Index k points to the same entry in the entry snapshot as in the value
                        // list above.
                        string clientName = clientEntries[k].Key;
                        QueueMessages.ClientSendMessage clientSendMessage = new QueueMessages.ClientSendMessage();
                        clientSendMessage.ClientName = clientName;
                        clientSendMessage.Message = clientQueueMessage.Message;
                        clientSendMessage.MessageID = clientQueueMessage.MessageID;
                        foreach (Guid routerID in clientQueueMessage.RouterIDs)
                        {
                            // A failure for one router, such as an ID missing from RouterTXQs, is
                            // logged and the other routers still get the message.
                            try
                            {
                                QueueManagement.RouterTXQs[routerID].Enqueue(clientSendMessage);
                            }
                            catch (Exception ex)
                            {
                                string exceptionJson = Logging.getJsonForException(ex).ToString();
                                QueueManagement.AddExceptionMessageToDB(exceptionJson, StringDecryptor.Get(422665628), StringDecryptor.Get(422665701), 47);
                                ConsoleWrapper.WriteException(exceptionJson);
                            }
                        }
                    }
                }
                // The 10 ms pause keeps an idle loop from spinning the CPU.
                Thread.Sleep(10);
            }
        }
    }
}
