/// <summary>
/// Holds the message-type labels as read-only static string properties, each getter returning a
/// fixed bracketed literal such as "[Connect]" or "[GetRoutersResponse]". The labels cover
/// connecting, subscribing, sending to and receiving from a router, discovery, errors,
/// configuration refresh, and create, remove, update and list requests and responses for clients
/// and routers. Nothing is computed, so every read yields the same value and callers can compare
/// these strings with MessageEnvelope.MessageType.
/// </summary>
public static class MessageNames
{
	public static string Connect
	{
		get
		{
			return "[Connect]";
		}
	}

	public static string ConnectResponse
	{
		get
		{
			return "[ConnectResponse]";
		}
	}

	public static string Subscribe
	{
		get
		{
			return "[Subscribe]";
		}
	}

	public static string SendToRouter
	{
		get
		{
			return "[SendToRouter]";
		}
	}

	public static string ReceiveFromRouter
	{
		get
		{
			return "[ReceiveFromRouter]";
		}
	}

	public static string Discovery
	{
		get
		{
			return "[Discovery]";
		}
	}

	public static string DiscoveryResponse
	{
		get
		{
			return "[DiscoveryResponse]";
		}
	}

	public static string Error
	{
		get
		{
			return "[Error]";
		}
	}

	public static string Trace
	{
		get
		{
			return "[DiscoveryResponse]";
		}
	}

	public static string RefreshConfiguration
	{
		get
		{
			return "[RefreshConfiguration]";
		}
	}

	public static string CreateClient
	{
		get { return "[CreateClient]"; }
	}

	public static string RemoveClient
	{
		get { return "[RemoveClient]"; }
	}

	public static string UpdateClient
	{
		get { return "[UpdateClient]"; }
	}

	public static string GetClientsRequest
	{
		get { return "[GetClientsRequest]"; }
	}

	public static string GetClientsResponse
	{
		get { return "[GetClientsResponse]"; }
	}


	public static string CreateRouter
	{
		get { return "[CreateRouter]"; }
	}

	public static string RemoveRouter
	{
		get { return "[RemoveRouter]"; }
	}

	public static string UpdateRouter
	{
		get { return "[UpdateRouter]"; }
	}

	public static string GetRoutersRequest
	{
		get { return "[GetRoutersRequest]"; }
	}

	public static string GetRoutersResponse
	{
		get { return "[GetRoutersResponse]"; }
	}
}
