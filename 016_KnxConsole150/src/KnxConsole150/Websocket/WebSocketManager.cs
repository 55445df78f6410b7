using Knx150ClientApi;
using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace KnxConsole150.Websocket
{
    class WebSocketManager
    {
        private ConcurrentDictionary<string, WebSocket> connections = new ConcurrentDictionary<string, WebSocket>();

        public WebSocketManager()
        {
        }

        internal WebSocket GetSocketByName(string name)
        {
            return connections
                        .FirstOrDefault(p => p.Key == name)
                        .Value;
        }

        internal ConcurrentDictionary<string, WebSocket> GetAll()
        {
            return this.connections;
        }

        internal string GetName(WebSocket websocket)
        {
            return connections
                    .FirstOrDefault(p => p.Value == websocket)
                    .Key;
        }

        internal bool AddSocket(WebSocket socket, string name)
        {
            // if it already exists
            bool success = connections.TryAdd(name, socket);
            if (!success)
            {
                // first remove it
                this.RemoveSocket(name).Wait();
                // then add it again
                success = connections.TryAdd(name, socket);
            }
            if (success)
            {
                ConsoleWrapper.WriteInformation("[+] Client " + name + " connected!", ConsoleColor.Green);
            }
            else
            {
                ConsoleWrapper.WriteWarning("[+] Client " + name + " could not be connected (maybe connection already exists)!");
            }
            return success;
        }

        internal async Task RemoveSocket(string name)
        {
            if (name != null)
            {
                if (connections.TryRemove(name, out WebSocket closedSocket))
                {
                    closedSocket.Dispose();
                    ConsoleWrapper.WriteInformation("[-] Client " + name + " disconnected!", ConsoleColor.DarkYellow);
                }
            }
            else
            {
                QueueManagement.AddExceptionMessageToDB("", nameof(WebSocketManager), nameof(RemoveSocket));
                ConsoleWrapper.WriteException($"Name property in the websocket was null. Could not remove a possible open connection");
            }
        }

        internal async Task RemoveAndCloseAllSockets(string message)
        {
            foreach (var connection in this.connections)
            {

                WebSocket socket;
                if (this.connections.TryRemove(connection.Key, out socket))
                {
                    await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, message, default(System.Threading.CancellationToken));
                    socket.Dispose();
                    ConsoleWrapper.WriteInformation("[-] Client " + connection.Key + " disconnected!", ConsoleColor.DarkYellow);
                }
            }
        }

    }
}
