/*
 * Forwards client requests from the per-router transmit queues to the matching KnxRouter, looping
 * until QueueManagement.QueueThreadsRunning becomes false.
 */
using Knx150ClientApi.FalconModels;
using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using static KnxConsole150.Queue_Management.QueueMessages;
using System;
using System.Threading;

namespace KnxConsole150.Falcon_Handler
{
    internal class TXQToRouterThread
    {
        /// <summary>
        /// Each pass takes at most one message from each router's queue and then sleeps 10 ms, so
        /// no queue is served more than once per pass.
        /// </summary>
        internal static void TXQToRouter()
        {
            while (QueueManagement.QueueThreadsRunning)
            {
                foreach (var txQueue in QueueManagement.RouterTXQs)
                {
                    // QueueThreadsRunning is checked again for each queue, so a stop takes effect
                    // in the middle of a pass.
                    if (txQueue.Value.Count > 0 && QueueManagement.QueueThreadsRunning)
                    {
                        ClientSendMessage clientSendMessage;
                        txQueue.Value.TryDequeue(out clientSendMessage);
                        Guid RouterGuid = txQueue.Key;
                        // A message whose Guid has no registered router has already been dequeued,
                        // so it is discarded.
                        if (FalconHandler.routers.ContainsKey(RouterGuid))
                        {
                            KnxRouter router = FalconHandler.routers[RouterGuid];

                            // Only WriteRequest and ReadRequest messages are acted on. Any other
                            // type is dropped.
                            if (clientSendMessage.Message.KNXMessageType == KNXMessageType.WriteRequest)
                            {
                                router.WriteValue(clientSendMessage.Message);
                            }
                            else if (clientSendMessage.Message.KNXMessageType == KNXMessageType.ReadRequest)
                            {
                                router.SendReadValueRequest(clientSendMessage.Message);
                            }
                        }
                    }
                }
                Thread.Sleep(10);
            }
        }
    }
}
