/*
 * Requested change to the gateway settings: ports, archive limit, certificate and key ring folder;
 * the nullable AutoStart and TelegramBufferTime let a sender leave those unset.
 */
using Knx150ClientApi.Models;
using Newtonsoft.Json;

namespace Knx150ClientApi.Payloads
{
    public class ChangeConfigurationPayload : Payload
    {
        public ushort Port { get; set; }
        public ushort SSLPort { get; set; }
        public bool? AutoStart { get; set; }
        public int ArchiveLimit { get; set; }
        public Certificate Certificate { get; set; }
        public string KeyRingFolderPath { get; set; }
        public int? TelegramBufferTime { get; set; }
    }
}
