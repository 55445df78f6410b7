using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

internal sealed class WebSocketRegistry
{
	private ConcurrentDictionary<string, WebSocket> sockets = new ConcurrentDictionary<string, WebSocket>();

	/// <summary>
	/// Linear scan by name. Returns null when no socket has that name.
	/// </summary>
	internal WebSocket FindSocket(string name)
	{
		return sockets.FirstOrDefault(pair => pair.Key == name).Value;
	}

	internal ConcurrentDictionary<string, WebSocket> GetSockets()
	{
		return sockets;
	}

	/// <summary>
	/// Linear scan by reference. Returns null when the socket is not registered.
	/// </summary>
	internal string FindId(WebSocket socket)
	{
		return sockets.FirstOrDefault(pair => pair.Value == socket).Key;
	}

	/// <summary>
	/// A socket already registered under the same name is removed and disposed, then the add is
	/// retried. If a concurrent add wins the retry, the method returns false and logs a warning.
	/// </summary>
	internal bool TryAddSocket(WebSocket socket, string name)
	{
		bool added = sockets.TryAdd(name, socket);
		if (!added)
		{
			// Blocking here does not wait on any I/O: RemoveSocketAsync contains no await, so it
			// completes before returning.
			RemoveSocketAsync(name).Wait();
			added = sockets.TryAdd(name, socket);
		}
		if (added)
		{
			SolarTelemetry.Log<WebSocketRegistry>(ResourceStrings.GetString(297064070) + name + ResourceStrings.GetString(297064954), LogLevel.Information, null, null, null, null, ResourceStrings.GetString(297064162), ResourceStrings.GetString(297064915), 66);
		}
		else
		{
			SolarTelemetry.Log<WebSocketRegistry>(ResourceStrings.GetString(297064146) + name + ResourceStrings.GetString(297064954), LogLevel.Warning, null, null, null, null, ResourceStrings.GetString(297064162), ResourceStrings.GetString(297064915), 70);
		}
		return added;
	}

	internal async Task RemoveSocketAsync(string name)
	{
		if (name != null)
		{
			WebSocket socket;
			if (sockets.TryRemove(name, out socket))
			{
				// Disposed without a close handshake, unlike in CloseAllAsync.
				socket.Dispose();
				SolarTelemetry.Log<WebSocketRegistry>(ResourceStrings.GetString(297064860) + name + ResourceStrings.GetString(297064954), LogLevel.Information, null, null, null, null, ResourceStrings.GetString(297064016), ResourceStrings.GetString(297064915), 89);
			}
		}
		else
		{
			SolarTelemetry.Log<WebSocketRegistry>(ResourceStrings.GetString(297064005), LogLevel.Warning, null, null, null, null, ResourceStrings.GetString(297064016), ResourceStrings.GetString(297064915), 95);
		}
	}

	/// <summary>
	/// Removing entries while enumerating is allowed on a ConcurrentDictionary. A socket added
	/// during the loop may or may not be closed.
	/// </summary>
	internal async Task CloseAllAsync(string statusDescription)
	{
		foreach (var pair in sockets)
		{
			WebSocket socket;
			if (sockets.TryRemove(pair.Key, out socket))
			{
				await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, statusDescription, CancellationToken.None);
				socket.Dispose();
				SolarTelemetry.Log<WebSocketRegistry>(ResourceStrings.GetString(297064860) + pair.Key + ResourceStrings.GetString(297064954), LogLevel.Warning, null, null, null, null, ResourceStrings.GetString(297064946), ResourceStrings.GetString(297064915), 114);
			}
		}
	}
}
