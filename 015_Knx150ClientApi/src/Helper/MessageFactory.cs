/*
 * Builds outgoing Message envelopes: each create method fills one payload type and hands it,
 * together with a MessageTypes name, to createMessage, which validates the name and stamps a new
 * GUID and the UTC time. checkMessageType reads the static properties of MessageTypes by
 * reflection, so a type name is valid only if MessageTypes has a property returning that string.
 * The class holds no fields, so its methods need no call order.
 */
using System;
using System.Collections.Generic;
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json.Linq;
using Knx150ClientApi.Payloads;
using Knx150ClientApi.Models;
using System.Reflection;
using Knx150ClientApi.Payloads.DatabaseOperations;

namespace Knx150ClientApi.Helper
{
    public class MessageFactory
    {
        public Message createMessage(string messageType, Payload payload)
        {

            // A null name also lands here: its Equals call throws inside checkMessageType, the
            // empty catch swallows the exception, and false comes back.
            if (!checkMessageType(messageType))
            {
                throw new InvalidOperationException("MessageType '" + messageType + "' does not exist.");
            }

            // Time overrides the value the Message constructor set just before; MessageID is a
            // fresh random Guid on each call.
            return new Message()
            {
                Time = DateTime.UtcNow,
                MessageID = Guid.NewGuid(),
                MessageType = messageType,
                Payload = payload
            };
        }

        public Message createConnect(string name, string password)
        {
            ConnectPayload payload = new ConnectPayload
            {
                Name = name,
                Password = password
            };

            return createMessage(MessageTypes.Connect, payload);
        }

        public Message createSubscribe(List<KnxInterface> routers)
        {
            SubscribePayload payload = new SubscribePayload
            {
                Routers = routers
            };

            return createMessage(MessageTypes.Subscribe, payload);
        }

        public Message createUnsubscribe(List<KnxInterface> routers)
        {
            UnsubscribePayload payload = new UnsubscribePayload
            {
                Routers = routers
            };

            return createMessage(MessageTypes.Unsubscribe, payload);
        }

        public Message createGetSubscriptionsRequest()
        {
            // The request carries no data, so a bare base Payload is sent.
            Payload payload = new Payload();

            return createMessage(MessageTypes.GetSubscriptionsRequest, payload);
        }

        public Message createSendToRouter(JObject message, List<KnxInterface> targetRouters)
        {
            SendToRouterPayload payload = new SendToRouterPayload
            {
                Message = message,
                Routers = targetRouters
            };

            return createMessage(MessageTypes.SendToRouter, payload);
        }

        public bool checkMessageType(string messageType)
        {
            bool matches = false;

            PropertyInfo[] propertyInfos = typeof(MessageTypes).GetProperties();

            // The loop ends at the first match; for example, 'Subscribe' stops at the Subscribe
            // property.
            for (int i = 0; i < propertyInfos.Length && !matches; i++)
            {
                try
                {
                    // GetValue(null) reads a static property, and Equals(string) is ordinal and
                    // case-sensitive, so 'subscribe' fails.
                    if (messageType.Equals((string)propertyInfos[i].GetValue(null)))
                    {
                        matches = true;
                    }
                }
                catch { }
            }

            return matches;
        }

        public Message CreateGatewayStatusMessage(StatusType type, string statusMessage)
        {
            GatewayStatusPayload payload = new GatewayStatusPayload()
            {
                StatusMessage = statusMessage,
                Type = type,
            };
            return createMessage(MessageTypes.GatewayStatus, payload);
        }
    }
}
