using WelviTec.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace WelviTec.Websocket.Client
{
    /// <summary>
    /// Wraps a ClientWebSocket and raises events for text messages, closes and state changes; a
    /// background monitor can reconnect automatically.
    /// </summary>
    public class WebSocket
    {
        /// <summary>
        /// Reads the live socket, so it reports None before a socket exists and after Disconnect
        /// replaces a dead one.
        /// </summary>
        public WebSocketState State
        {
            get
            {
                if (Socket != null)
                {
                    return Socket.State;
                }
                else
                {
                    return WebSocketState.None;
                }
            }
        }

        public ClientWebSocket Socket { get; set; }

        CancellationTokenSource receiveCancelationTokenSource;
        CancellationTokenSource checkSocketCancelationTokenSource;

        Uri ServerUri { get; set; }

        bool autoreconnect;

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public event EventHandler<WebsocketClosedEventArgs> Closed;
        public event EventHandler<WebsocketStateChangedEventArgs> WebSocketStateChanged;

        public WebSocket()
        {
            checkSocketCancelationTokenSource = new CancellationTokenSource();

            // Check websocket state
            Task.Run(() => {
                // The monitor runs from construction until Dispose cancels it, whether or not
                // Connect is ever called.
                CheckWebsocketState(checkSocketCancelationTokenSource.Token);
            });

            // Until this assignment the monitor sees a null Socket, which State reports as None.
            Socket = new ClientWebSocket();
        }

        /// <summary>
        /// Creates a websocket client and tries to connect
        /// </summary>
        /// <param name="uri">The server uri</param>
        /// <param name="subProtocols"></param>
        /// <param name="customHeaders"></param>
        /// <param name="autoreconnect">Is autoreconncet true this socket wil try to reconnect if the connection was aborted or closed by the server</param>
        public async Task Connect(string uri, bool autoreconnect, string[] subProtocols = null, List<KeyValuePair<string, string>> customHeaders = null)
        {
            this.autoreconnect = autoreconnect;


            try
            {
                // Add subproctocols and custom headers
                if (subProtocols != null) foreach (string subProtocol in subProtocols) Socket.Options.AddSubProtocol(subProtocol);
                if (customHeaders != null) foreach (KeyValuePair<string, string> header in customHeaders) Socket.Options.SetRequestHeader(header.Key, header.Value);

                ServerUri = new Uri(uri);

                // Connect and start receiving
                await Socket.ConnectAsync(ServerUri, CancellationToken.None);

                receiveCancelationTokenSource = new CancellationTokenSource();
                // Captures this connection's socket so a faulted loop aborts it and not a
                // replacement created later by Disconnect.
                var socket = Socket;
                // Not awaited: Connect returns once connected while receiving continues in the
                // background.
                StartReceiving(receiveCancelationTokenSource.Token).ContinueWith(t =>
                {
                    // observe the error and abort so state listeners and autoreconnect take over
                    var error = t.Exception;
                    // Abort sets the state to Aborted, which the monitor reports and, with
                    // autoreconnect, reconnects from.
                    socket.Abort();
                }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task Disconnect(string statusDescription)
        {
            try
            {
                // Only the Open branch raises Closed; an aborted or closed socket is replaced
                // without an event.
                if (Socket != null)
                {
                    // if this is not here you will get an exception because of invalid state while re-initializing the websocket
                    if (Socket.State == WebSocketState.Aborted || Socket.State == WebSocketState.Closed)
                    {
                        // dispose the websocket
                        Socket.Dispose();

                        // create a new websocket
                        Socket = new ClientWebSocket();
                    }
                    else if (Socket.State == WebSocketState.Open)
                    {
                        // stop receiving messages
                        StopReceiving();

                        // CloseOutputAsync sends the close frame without awaiting the server's
                        // reply, so the state becomes CloseSent rather than Closed.
                        await Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, statusDescription, CancellationToken.None);

                        // Notify listeners
                        OnClosed(new WebsocketClosedEventArgs()
                        {
                            Status = WebSocketCloseStatus.NormalClosure,
                            StatusDescription = statusDescription
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected virtual void OnMessageReceived(MessageReceivedEventArgs e)
        {
            MessageReceived?.Invoke(this, e);
        }

        protected virtual void OnClosed(WebsocketClosedEventArgs e)
        {
            Closed?.Invoke(this, e);
        }

        protected virtual void OnWebSocketStateChanged()
        {
            // Notify listeners
            WebSocketStateChanged?.Invoke(this, new WebsocketStateChangedEventArgs()
            {
                State = State
            });
        }

        /// <summary>
        /// Background task that checks for a lost websocket connection and tries to re-initialize the websocket.
        /// Reconnecting is delayed by 4 secs.
        /// </summary>
        /// <param name="cancellationToken">This is used to controll the task</param>
        private async void CheckWebsocketState(CancellationToken cancellationToken)
        {
            var oldState = State;

            while (!cancellationToken.IsCancellationRequested)
            {
                // check the state every secound
                await Task.Delay(1000);

                // check if the state has changed
                if (oldState != State)
                {
                    // Polled once per second, so a state that comes and goes within a second is
                    // never reported.
                    OnWebSocketStateChanged();
                    oldState = State;
                }

                // check if the connection has lost and auto_connect is true
                if (autoreconnect)
                {
                    // Disconnect swaps in a fresh socket, then Connect reuses ServerUri after 4000
                    // ms. Without an earlier Connect, ServerUri is null and nothing reconnects.
                    if (State == WebSocketState.Aborted || State == WebSocketState.Closed)
                    {
                        // Failures are swallowed; the attempt repeats on a later pass while the
                        // state stays Aborted or Closed.
                        try
                        {
                            // The description has no effect here, since Disconnect uses it only
                            // for an Open socket.
                            await Disconnect(Socket.CloseStatusDescription);

                            await Task.Delay(4000);

                            if (ServerUri != null) await Connect(ServerUri.AbsoluteUri, autoreconnect);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// http://stackoverflow.com/questions/7328055/does-closing-a-streamreader-also-close-the-underlying-stream
        /// http://stackoverflow.com/questions/4083182/cancellationtokensource-with-timeout
        /// </summary>
        async Task StartReceiving(CancellationToken cancellationToken)
        {
            // Cancellation is checked only between messages, because the receive itself runs with
            // CancellationToken.None.
            while (Socket != null && Socket.State == WebSocketState.Open && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Asynchronously wait for a message to arrive
                    string message = await AsyncReceiveStringMessage();

                    // Check if a valid string was received
                    if (message != null && !message.Equals(string.Empty))
                    {
                        // Notify listeners
                        OnMessageReceived(new MessageReceivedEventArgs()
                        {
                            Message = message
                        });
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Stop receiving messages from server
        /// </summary>
        void StopReceiving()
        {
            // Needs a prior Connect, which creates this token source.
            receiveCancelationTokenSource.Cancel();
        }

        /// <summary>
        /// Ignores the message type: a close frame yields an empty string, which StartReceiving
        /// skips, and binary data is decoded as UTF-8.
        /// </summary>
        internal async Task<string> AsyncReceiveStringMessage()
        {
            // 4096-byte chunks are appended to the stream until EndOfMessage, so a 10000-byte
            // message takes reads of 4096, 4096 and 1808.
            var buffer = new ArraySegment<byte>(new byte[4096]);

            try
            {
                using (var ms = new MemoryStream())
                {
                    WebSocketReceiveResult receiveResult;

                    do
                    {
                        // Receive raw text from websocket
                        receiveResult = await Socket.ReceiveAsync(buffer, CancellationToken.None);
                        // Only receiveResult.Count bytes of the reused buffer belong to this
                        // fragment.
                        ms.Write(buffer.Array, buffer.Offset, receiveResult.Count);
                    }
                    while (!receiveResult.EndOfMessage);

                    // if recieved string (= JSON) represent it as such
                    ms.Seek(0, SeekOrigin.Begin);

                    using (var reader = new StreamReader(ms, Encoding.UTF8))
                    {
                        // Decoding after the whole message is assembled keeps multi-byte
                        // characters that span chunks intact.
                        return await reader.ReadToEndAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        public async Task AsyncSend(string message)
        {
            try
            {
                // Get string, encode it to byte[], put it in a ArraySegment and send it asynchronously
                if (message == null) return;

                var toSend = Encoding.UTF8.GetBytes(message);
                // Sent as one complete text message, since endOfMessage is true.
                await Socket.SendAsync(new ArraySegment<byte>(toSend, 0, toSend.Length), WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Dispose()
        {
            // Stops only the state monitor; the socket is neither closed nor disposed here.
            checkSocketCancelationTokenSource.Cancel();
        }
    }
}
