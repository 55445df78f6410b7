/*
 * Defines the message type names as static read-only properties whose values are their own
 * identifiers via nameof, so renaming a property changes the wire string too.
 * MessageFactory.checkMessageType finds these names by reflection, so only public static
 * properties returning a string count as valid types; a field or method added here would not be
 * recognized. Most names come in request and response pairs, such as GetRoutersRequest and
 * GetRoutersResponse.
 */
namespace Knx150ClientApi
{
    public static class MessageTypes
    {
        /// <summary>
        /// nameof(Connect) gives the literal Connect, which is the exact string createConnect
        /// stamps and checkMessageType accepts.
        /// </summary>
        public static string Connect
        {
            get
            {
                return nameof(Connect);
            }
        }
        public static string ConnectResponse
        {
            get
            {
                return nameof(ConnectResponse);
            }
        }
        /// <summary>
        /// createSubscribe sends this with a SubscribePayload listing the routers.
        /// </summary>
        public static string Subscribe
        {
            get
            {
                return nameof(Subscribe);
            }
        }
        /// <summary>
        /// createUnsubscribe sends this with an UnsubscribePayload, the mirror of Subscribe.
        /// </summary>
        public static string Unsubscribe
        {
            get
            {
                return nameof(Unsubscribe);
            }
        }
        /// <summary>
        /// createSendToRouter sends this with a JObject telegram and its target routers.
        /// </summary>
        public static string SendToRouter
        {
            get
            {
                return nameof(SendToRouter);
            }
        }
        /// <summary>
        /// ReceiveFromRouter, and every other type that has no create method in MessageFactory, can
        /// still be built by calling createMessage with this property's value, which passes the
        /// reflection check.
        /// </summary>
        public static string ReceiveFromRouter
        {
            get
            {
                return nameof(ReceiveFromRouter);
            }
        }
        public static string Discovery
        {
            get
            {
                return nameof(Discovery);
            }
        }
        public static string DiscoveryResponse
        {
            get
            {
                return nameof(DiscoveryResponse);
            }
        }
        public static string ChangeConfiguration
        {
            get
            {
                return nameof(ChangeConfiguration);
            }
        }
        public static string GetConfigurationRequest
        {
            get
            {
                return nameof(GetConfigurationRequest);
            }
        }
        public static string GetConfigurationResponse
        {
            get
            {
                return nameof(GetConfigurationResponse);
            }
        }
        /// <summary>
        /// The ConnectRouter and DisconnectRouter request names match payload classes that carry a
        /// router Guid ID.
        /// </summary>
        public static string ConnectRouterRequest
        {
            get
            {
                return nameof(ConnectRouterRequest);
            }
        }
        public static string ConnectRouterResponse
        {
            get
            {
                return nameof(ConnectRouterResponse);
            }
        }
        public static string DisconnectRouterRequest
        {
            get
            {
                return nameof(DisconnectRouterRequest);
            }
        }
        public static string DisconnectRouterResponse
        {
            get
            {
                return nameof(DisconnectRouterResponse);
            }
        }

        public static string SetKeyRing
        {
            get
            {
                return nameof(SetKeyRing);
            }
        }

        /// <summary>
        /// CreateGatewayStatusMessage sends this with a status type and a text.
        /// </summary>
        public static string GatewayStatus
        {
            get
            {
                return nameof(GatewayStatus);
            }
        }

        /// <summary>
        /// The Create, Remove, Update and Get names for clients and routers match the payload
        /// classes under Payloads.DatabaseOperations by name.
        /// </summary>
        public static string CreateClient
        {
            get
            {
                return nameof(CreateClient);
            }
        }

        public static string RemoveClient
        {
            get
            {
                return nameof(RemoveClient);
            }
        }

        public static string UpdateClient
        {
            get
            {
                return nameof(UpdateClient);
            }
        }

        public static string GetClientsRequest
        {
            get
            {
                return nameof(GetClientsRequest);
            }
        }

        public static string GetClientsResponse
        {
            get
            {
                return nameof(GetClientsResponse);
            }
        }

        public static string CreateRouter
        {
            get
            {
                return nameof(CreateRouter);
            }
        }

        public static string RemoveRouter
        {
            get
            {
                return nameof(RemoveRouter);
            }
        }

        public static string UpdateRouter
        {
            get
            {
                return nameof(UpdateRouter);
            }
        }

        public static string GetRoutersRequest
        {
            get
            {
                return nameof(GetRoutersRequest);
            }
        }

        public static string GetRoutersResponse
        {
            get
            {
                return nameof(GetRoutersResponse);
            }
        }

        /// <summary>
        /// createGetSubscriptionsRequest sends this with an empty base Payload.
        /// </summary>
        public static string GetSubscriptionsRequest
        {
            get
            {
                return nameof(GetSubscriptionsRequest);
            }
        }

        public static string GetSubscriptionsResponse
        {
            get
            {
                return nameof(GetSubscriptionsResponse);
            }
        }

        /// <summary>
        /// GetLogsRequest and GetLogsResponse are the last pair; a new type means one more static
        /// string property in this same pattern.
        /// </summary>
        public static string GetLogsRequest
        {
            get
            {
                return nameof(GetLogsRequest);
            }
        }

        public static string GetLogsResponse
        {
            get
            {
                return nameof(GetLogsResponse);
            }
        }

    }
}
