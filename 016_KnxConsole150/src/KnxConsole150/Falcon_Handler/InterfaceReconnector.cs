using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace KnxConsole150.Falcon_Handler
{
    /// <summary>
    /// Reconnects registered routers that are down. Each router is tried again once its reconnect
    /// timeout (seconds) has passed since the last try.
    /// </summary>
    internal class InterfaceReconnector
    {
        private class Entry
        {
            internal KnxRouter Router;
            internal int TimeoutSeconds;
            internal DateTime LastTry;
        }

        private readonly ConcurrentDictionary<Guid, Entry> interfaces = new ConcurrentDictionary<Guid, Entry>();

        internal void Start(CancellationToken token)
        {
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    foreach (Entry entry in interfaces.Values)
                    {
                        if (!entry.Router.IsConnected() && DateTime.UtcNow >= entry.LastTry.AddSeconds(entry.TimeoutSeconds))
                        {
                            entry.LastTry = DateTime.UtcNow;
                            ConsoleWrapper.WriteDebug("Reconnecting router \"" + entry.Router.FriendlyName + "\"...");
                            entry.Router.Connect();
                        }
                    }
                    try
                    {
                        await Task.Delay(1000, token);
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
            });
        }

        internal void AddInterface(KnxRouter router, int timeoutSeconds)
        {
            interfaces[router.Guid] = new Entry { Router = router, TimeoutSeconds = timeoutSeconds, LastTry = DateTime.UtcNow };
        }

        internal void RemoveInterface(Guid id)
        {
            interfaces.TryRemove(id, out _);
        }

        internal void RemoveInterface(KnxRouter router)
        {
            RemoveInterface(router.Guid);
        }

        internal bool IsInterfaceRegistered(Guid id)
        {
            return interfaces.ContainsKey(id);
        }
    }
}
