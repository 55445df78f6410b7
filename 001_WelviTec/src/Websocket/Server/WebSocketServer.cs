using WelviTec.Websocket.Server.Events;
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WelviTec.Websocket.Server
{
    /// <summary>
    /// Accepts WebSocket upgrades on an HttpListener and runs one receive loop per connection,
    /// raising events for connects, text messages and closes.
    /// </summary>
    public class WebSocketServer
    {
        // Event to subscribe to get notified when a message is received
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        // Event to subscribe to get notified when the web socket gets closed
        public event EventHandler<ClosedEventArgs> Closed;

        // Event to subscribe to get notified when a new web socket connection was established
        public event EventHandler<WebSocket> SocketConnected;

        // HttpListener that listens for incoming websocket connections
        private HttpListener server;

        // CancellationTokenSource for asynchronous task cancellation
        private CancellationTokenSource cancellationToken;

        private ushort port;

        protected virtual void OnMessageReceived(MessageReceivedEventArgs e)
        {
            MessageReceived?.Invoke(this, e);
        }

        protected virtual void OnClosed(ClosedEventArgs e)
        {
            Closed?.Invoke(this, e);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="port">Port on which to listen for new websocket connections</param>
        public WebSocketServer(ushort port)
        {
            this.port = port;
        }

        /// <summary>
        /// Initializes HttpListener and starts receiving websocket requests
        /// This task ends when stop() is being called.
        /// </summary>
        public async Task<bool> start()
        {
            bool success = false;

            server = new HttpListener();
            // The + wildcard matches every host name on the port; on Windows this usually needs
            // administrator rights or a URL reservation.
            server.Prefixes.Add("http://+:" + port + "/");

            try
            {
                server.Start();
                cancellationToken = new CancellationTokenSource();
                // Not awaited: start returns true once the listener is running, without waiting
                // for the accept loop.
                Task.Run(async () => {
                    await run(cancellationToken.Token);
                });
                success = true;
            }
            catch (TaskCanceledException ex)
            {
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return success;
        }

        /// <summary>
        /// Receive messages for a specific WebSocket
        /// </summary>
        private async Task receive(WebSocket webSocket, Action<WebSocket, WebSocketReceiveResult, String> handleMessage, CancellationToken cancelToken)
        {
            if (webSocket != null)
            {
                while (webSocket.State == WebSocketState.Open && !cancelToken.IsCancellationRequested)
                {
                    try
                    {
                        // A fresh 4096-byte buffer per message; the stream assembles longer
                        // messages across reads.
                        var buffer = new ArraySegment<byte>(new byte[4096]);
                        string message = null;
                        WebSocketReceiveResult result;

                        using (var ms = new MemoryStream())
                        {
                            do
                            {
                                // Receive raw bytes
                                result = await webSocket.ReceiveAsync(
                                    buffer,
                                    cancelToken);

                                // Only result.Count bytes of the buffer belong to this fragment.
                                ms.Write(buffer.Array, buffer.Offset, result.Count);
                            }
                            while (!result.EndOfMessage);

                            // if recieved string (= JSON) represent it as such
                            ms.Seek(0, SeekOrigin.Begin);
                            using (var reader = new StreamReader(ms, Encoding.UTF8))
                            {
                                // Close frames also arrive here, decoded to an empty string, so
                                // handleMessage decides by MessageType.
                                message = await reader.ReadToEndAsync();
                            }
                        }

                        // Pass to message handler
                        handleMessage(webSocket, result, message);
                    }
                    catch (TaskCanceledException ex)
                    {
                    }
                    catch (WebSocketException wsEx)
                    {
                        // A WebSocketException is reported as a close; the loop continues only if
                        // the socket is still Open.
                        OnClosed(new ClosedEventArgs(webSocket));
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Exception while receiving a message.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Handles an incoming message
        /// </summary>
        private async void handleMessage(WebSocket webSocket, WebSocketReceiveResult result, string message)
        {
            // Only Text and Close are acted on; binary messages are dropped.
            if (result != null)
            {
                // Check if the message is a ordinary message and not a close request
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    OnMessageReceived(new MessageReceivedEventArgs(webSocket, message));
                }

                if (result.MessageType == WebSocketMessageType.Close)
                {
                    // After a close frame the state leaves Open and the receive loop ends; no
                    // close reply is sent from here.
                    OnClosed(new ClosedEventArgs(webSocket));
                }
            }
        }

        /// <summary>
        /// Task that receives incoming HttpListenerRequests
        /// http://answers.unity3d.com/questions/277132/does-the-c-sharp-compiler-cache-anonymous-delegate.html
        /// </summary>
        /// <returns>Task</returns>
        async Task run(CancellationToken cancelToken)
        {
            while (!cancelToken.IsCancellationRequested)
            {
                // Cancellation is seen only after a request arrives or Stop makes this call throw.
                HttpListenerContext listenerContext = await server.GetContextAsync();

                if (listenerContext.Request.IsWebSocketRequest)
                {
                    // Handshake failures are swallowed so one bad client does not end the accept
                    // loop.
                    try
                    {
                        // A null subprotocol accepts the client without negotiating one.
                        HttpListenerWebSocketContext webSocketContext = await listenerContext.AcceptWebSocketAsync(null);
                        WebSocket webSocket = webSocketContext.WebSocket;

                        // Notify listeners
                        SocketConnected?.Invoke(this, webSocket);

                        // Every connection gets its own receive task on the server token, so stop
                        // cancels all of them.
                        Task.Run(async () => {
                            await receive(webSocket, handleMessage, cancelToken);
                        });
                    }
                    catch (TaskCanceledException ex)
                    {
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the asynch. Task which runs the server.
        /// Stops the listener.
        /// </summary>
        public void stop()
        {
            // Does nothing if start never created the token source.
            if (cancellationToken != null)
            {
                cancellationToken.Cancel();
                // Stopping the listener releases the pending GetContextAsync, which the token
                // alone cannot reach.
                server.Stop();
            }
        }
    }
}
