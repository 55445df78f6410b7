/*
 * Hosts a WebSocket endpoint over HttpListener on a plain port, an SSL port or both, and raises
 * MessageReceived for each complete text message and Closed when a client closes or its connection
 * fails. start prepares URL reservations and certificate binding, starts the listener and launches
 * handleRequestsAsync in the background. That loop accepts each WebSocket upgrade and runs receive
 * for each client on its own task, with handleMessage dispatching each received message. One
 * CancellationTokenSource, created in start, is shared by the accept loop and every receive loop,
 * so stop ends them all and stops the listener.
 */
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Threading;
using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using KnxConsole150.Websocket.Events;
using KnxConsole150.Properties;

namespace KnxConsole150.Websocket {
	class WebSocketServer {
		HttpListener httpListener;
		/// <summary>
		/// Created only after httpListener.Start succeeds; stop does nothing while it is null.
		/// </summary>
		CancellationTokenSource cancelTokenSource;
		/// <summary>
		/// A value of 0 for Port or SslPort leaves that endpoint out.
		/// </summary>
		internal ushort Port { get; private set; }
		internal ushort SslPort { get; private set; }

		internal WebSocketServer(ushort port, ushort sslPort) {
			this.Port = port;
			this.SslPort = sslPort;
		}

		internal event EventHandler<MessageReceivedEventArgs> MessageReceived;

		protected virtual void OnMessageReceived(MessageReceivedEventArgs e) {
			MessageReceived?.Invoke(this, e);
		}

		internal event EventHandler<ClosedEventArgs> Closed;

		protected virtual void OnClosed(ClosedEventArgs e) {
			Closed?.Invoke(this, e);
		}

		/// <summary>
		/// Start Websocket server, configuring URLs and optional SSL certificate
		/// </summary>
		internal async Task<bool> start(bool first_run = true) {
			// Returns true only if the listener started, either on the first attempt or on the
			// single retry made after an HttpListenerException.
			bool result = false;
			// A fresh listener on each call, so the retry rebuilds its prefixes from scratch.
			httpListener = new HttpListener();

			if(SslPort > 0) {
				// Clears any reservation for the port under both flag values before reserving it
				// again; reserving happens only in an interactive session, but the certificate is
				// bound either way.
				Utility.removeUrlReservation(SslPort, true);
				Utility.removeUrlReservation(SslPort, false);
				if (Environment.UserInteractive)
					Utility.reserveUrl(SslPort, true);
				CertificateManager.bindCertToPort(SslPort);
				httpListener.Prefixes.Add(Resources.WSS_URL_PREFIX + SslPort + Resources.WS_URL_SUFFIX);
			}

			if (Port > 0) {
				Utility.removeUrlReservation(Port, true);
				Utility.removeUrlReservation(Port, false);
				if (Environment.UserInteractive)
					Utility.reserveUrl(Port, false);
				httpListener.Prefixes.Add(Resources.WS_URL_PREFIX + Port + Resources.WS_URL_SUFFIX);
			}

			// With both ports at 0 no prefix is added, and Start is still attempted after the
			// warning.
			if (SslPort == 0 && Port == 0) {
				ConsoleWrapper.WriteWarning(Resources.WSError1);
			}

			HttpListenerException ex_detected = null;
			try {
				httpListener.Start();
				cancelTokenSource = new CancellationTokenSource();
				// Not awaited, so start returns while the accept loop keeps running.
				Task.Run(() => handleRequestsAsync());
				ConsoleWrapper.WriteInformation(Resources.WSStartSuccess, ConsoleColor.White);
				result = true;
			}
			catch (TaskCanceledException) {
				ConsoleWrapper.WriteWarning(Resources.TaskCanceledMessage);
			}
			catch (HttpListenerException ex) {
				// Recorded instead of handled here, so that the retry below runs after the try
				// block.
				ex_detected = ex;
			}
			catch (Exception ex) {
				JObject je = Logging.getJsonForException(ex);
				QueueManagement.AddExceptionMessageToDB(je.ToString());
				ConsoleWrapper.WriteException(Resources.FullExceptionMessage + je.ToString());
			}

			if (ex_detected != null) {
				// For example, if the first attempt fails, URLs are reserved and the certificate
				// bound again, then start(false) runs once; if that also fails, the exception is
				// logged and false is returned.
				if (first_run) {
					if (Port > 0 && Environment.UserInteractive) {
						Utility.reserveUrl(Port, false);
					}
					if (SslPort > 0) {
						if (Environment.UserInteractive) {
							Utility.reserveUrl(SslPort, true);
						}
						CertificateManager.bindCertToPort(SslPort);
					}
					result = await start(false);
				}
				else {
					JObject je = Logging.getJsonForException(ex_detected);
					QueueManagement.AddExceptionMessageToDB(je.ToString());
					ConsoleWrapper.WriteException(Resources.FullExceptionMessage + je.ToString());
				}
			}

			return result;
		}

		/// <summary>
		/// Reads whole messages one after another while the socket is Open or CloseReceived and the
		/// token is not cancelled, passing each decoded string with the last frame's result to
		/// handleMessage.
		/// </summary>
		internal async Task receive(WebSocket webSocket, Action<WebSocket, WebSocketReceiveResult, string> handleMessage, CancellationToken cancelToken) {
			var buffer = new ArraySegment<byte>(new byte[4096]);
			string last_message = null;
			WebSocketReceiveResult result = null;

			while (webSocket != null &&
				(webSocket.State == WebSocketState.Open || webSocket.State == WebSocketState.CloseReceived)
				&& !cancelToken.IsCancellationRequested) {
				try {
					using (var stream = new System.IO.MemoryStream()) {
						do {
							result = await webSocket.ReceiveAsync(buffer, cancelToken);
							// For example, a 10,000-byte message may arrive as 4096, 4096 and 1808
							// bytes, with EndOfMessage set only on the last read.
							stream.Write(buffer.Array, buffer.Offset, result.Count);
						}
						while (!result.EndOfMessage);

						// Rewinds the stream so the reader decodes the message from its first
						// byte.
						stream.Seek(0, SeekOrigin.Begin);

						using (var reader = new StreamReader(stream, Encoding.UTF8)) {
							last_message = await reader.ReadToEndAsync();
						}

						// When the client started the close, the close handshake is completed here
						// before handleMessage sees the Close result.
						if (webSocket.State == WebSocketState.CloseReceived) {
							ConsoleWrapper.WriteDebug(Resources.WSCloseReceived);
							await webSocket.CloseAsync(WebSocketCloseStatus.Empty, string.Empty, CancellationToken.None);
						}
					}

					handleMessage(webSocket, result, last_message);

					// Fresh buffer and cleared state, so the next message starts empty.
					buffer = new ArraySegment<byte>(new byte[4096]);
					last_message = null;
					result = null;
				}
				catch (System.Threading.Tasks.TaskCanceledException) {
					ConsoleWrapper.WriteWarning(Resources.TaskCanceledMessage);
				}
				catch (WebSocketException ex) {
					string ex_message_string = Logging.getJsonForException(ex).ToString();
					QueueManagement.AddExceptionMessageToDB(ex_message_string);
					ConsoleWrapper.WriteWarning(ex_message_string);
					// Closed is raised for any WebSocketException; the loop then continues only if
					// the socket state still allows it.
					if (ex.WebSocketErrorCode == WebSocketError.ConnectionClosedPrematurely) {
						QueueManagement.AddExceptionMessageToDB(ex_message_string);
						ConsoleWrapper.WriteException(ex_message_string);
					}
					OnClosed(new ClosedEventArgs(webSocket));
				}
				catch (Exception ex) {
					string ex_message_string = Logging.getJsonForException(ex).ToString();
					QueueManagement.AddExceptionMessageToDB(ex_message_string);
					ConsoleWrapper.WriteException(Resources.FullExceptionMessage + ex_message_string.ToString());
				}
			}
		}

		/// <summary>
		/// Text messages become MessageReceived events carrying the decoded string; Close results
		/// raise Closed; other types and a null result are ignored.
		/// </summary>
		private async void handleMessage(WebSocket webSocket, WebSocketReceiveResult result, string message) {
			if (result != null) {
				switch (result.MessageType) {
					case WebSocketMessageType.Text:
						OnMessageReceived(new MessageReceivedEventArgs(webSocket, message));
						break;
					case WebSocketMessageType.Close:
						ConsoleWrapper.WriteInformation(Resources.WSCloseReceived, ConsoleColor.White);
						OnClosed(new ClosedEventArgs(webSocket));
						break;
				}
			}
		}

		private async Task handleRequestsAsync() {
			// Reads the token from cancelTokenSource, so it relies on start creating the source
			// before launching this task.
			await handleRequestsAsync(cancelTokenSource.Token);
		}

		private async Task handleRequestsAsync(CancellationToken cancelToken) {
			ConsoleWrapper.WriteInformation(Resources.WSHandleRequestCalled + Port + (SslPort != 0 ?
				Resources.WSHandleRequestCalledAnd + SslPort + Resources.WSHandleRequestCalledHTTPS : string.Empty)
				+ Resources.WSHandleRequestCalledStart, ConsoleColor.White);
			// Cancellation is checked only between requests, not during the wait inside
			// GetContextAsync.
			while (!cancelToken.IsCancellationRequested) {
				HttpListenerContext context = await httpListener.GetContextAsync();

				if (context.Request.IsWebSocketRequest) {
					try {
						ConsoleWrapper.WriteInformation(Resources.StartWebSocketHandling, ConsoleColor.White);
						HttpListenerWebSocketContext wsContext = await context.AcceptWebSocketAsync(subProtocol: null);

						var webSocket = wsContext.WebSocket;

						// Each client gets its own receive task sharing the same token; it is not
						// awaited, so the loop goes straight back to accepting.
						Task.Run(async () =>
							await this.receive(webSocket, handleMessage, cancelToken)
						);
					}
					catch (System.Threading.Tasks.TaskCanceledException) {
						ConsoleWrapper.WriteWarning(Resources.WSHandleReqCancelled);
					}
					catch (Exception ex) {
						JObject je = Logging.getJsonForException(ex);
						QueueManagement.AddExceptionMessageToDB(je.ToString());
						ConsoleWrapper.WriteException(Resources.ExceptionNoHandler + je.ToString());
					}
				}
				else {
					ConsoleWrapper.WriteWarning(Resources.WSRequestMessage);
					// A request that is not a WebSocket upgrade gets status 418 and is closed.
					context.Response.StatusCode = 418;
					context.Response.Close();
				}
			}
		}

		internal void stop() {
			if (cancelTokenSource != null) {
				// Cancels the token first so the accept loop and all receive loops stop, then
				// stops the listener.
				cancelTokenSource.Cancel();
				httpListener.Stop();
				ConsoleWrapper.WriteInformation(Resources.WSStopMessage, ConsoleColor.White);
			}
		}

	}
}
