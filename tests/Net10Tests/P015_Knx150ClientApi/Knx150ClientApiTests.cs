using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Knx150ClientApi;
using Knx150ClientApi.FalconModels;
using Knx150ClientApi.FalconModels.ConnectorInfo;
using Knx150ClientApi.Helper;
using Knx150ClientApi.Payloads;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.P015
{
    public class MessageFactoryTests
    {
        [Fact]
        public void EveryMessageTypeIsBuiltWithFreshIdAndTime()
        {
            MessageFactory factory = new MessageFactory();
            string[] types = typeof(MessageTypes).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => (string)p.GetValue(null)).ToArray();

            List<Message> messages = types.Select(t => factory.createMessage(t, new Payload())).ToList();

            Assert.Equal(types, messages.Select(m => m.MessageType));
            Assert.Equal(types.Length, messages.Select(m => m.MessageID).Distinct().Count());
            Assert.All(messages, m => Assert.InRange(m.Time, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow));
        }

        [Theory]
        [InlineData("NoSuchType")]
        [InlineData("connect")]
        [InlineData(null)]
        public void UnknownTypeIsRefused(string type)
        {
            Assert.Throws<InvalidOperationException>(() => new MessageFactory().createMessage(type, new Payload()));
        }

        [Fact]
        public void SendToRouterTravelsAsJson()
        {
            KnxInterface router = new KnxInterface { ID = Guid.NewGuid(), Name = "Line 1" };
            Message message = new MessageFactory().createSendToRouter(JObject.Parse("{\"GroupAddress\":\"1/2/3\",\"Value\":\"01\"}"), new List<KnxInterface> { router });

            JObject wire = JObject.Parse(JsonConvert.SerializeObject(message));

            Assert.Equal("SendToRouter", (string)wire["MessageType"]);
            Assert.Equal("1/2/3", (string)wire["Payload"]["Message"]["GroupAddress"]);
            Assert.Equal(router.ID, (Guid)wire["Payload"]["Routers"][0]["ID"]);
        }
    }

    public class ConnectorInfoConverterTests
    {
        static ConnectorInfo Read(string connectorJson)
        {
            return JsonConvert.DeserializeObject<KnxInterface>("{\"Name\":\"r\",\"ConnectorInfo\":" + connectorJson + "}").ConnectorInfo;
        }

        [Fact]
        public void EachConnectorTypeGetsItsClass()
        {
            var tunneling = Assert.IsType<IpTunnelingConnectorInfo>(Read("{\"ConnectorType\":0,\"IpAddress\":\"127.0.0.1\",\"Port\":3671,\"TunnelingSlot\":{\"IndividualAddress\":\"1.1.250\"}}"));
            var routing = Assert.IsType<IpRoutingConnectorInfo>(Read("{\"ConnectorType\":\"IpRouting\",\"MulticastAddress\":\"224.0.23.12\"}"));
            var usb = Assert.IsType<UsbConnectorInfo>(Read("{\"ConnectorType\":2,\"DeviceId\":\"usb-1\",\"DevicePath\":\"/dev/knx\"}"));
            var secure = Assert.IsType<IpSecureConnectorInfo>(Read("{\"ConnectorType\":3,\"KeyRingName\":\"ring\",\"KeyRingPassword\":\"pw\"}"));

            Assert.Equal((ushort?)3671, tunneling.Port);
            Assert.Equal("1.1.250", tunneling.SlotToConnect.IndividualAddress);
            Assert.Equal("224.0.23.12", routing.MulticastAddress);
            Assert.Equal("/dev/knx", usb.DevicePath);
            Assert.Equal("ring", secure.KeyRingName);
            Assert.Equal(ConnectorInfoType.IpSecure, secure.ConnectorType);
            Assert.Null(Read("null"));
        }

        [Theory]
        [InlineData("{\"ConnectorType\":\"Bluetooth\"}")]
        [InlineData("{\"DeviceId\":\"usb-1\"}")]
        public void UnknownOrMissingTypeIsRefused(string connectorJson)
        {
            Assert.ThrowsAny<InvalidCastException>(() => Read(connectorJson));
        }
    }
}
