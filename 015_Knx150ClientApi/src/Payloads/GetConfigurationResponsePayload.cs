/*
 * Current gateway settings with the active certificate and the available ones; AutoStart is a
 * plain bool here but nullable in ChangeConfigurationPayload.
 */
using Knx150ClientApi.Models;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads
{
    public class GetConfigurationResponsePayload : Payload
    {
        public ushort Port { get; set; }
        public ushort SSLPort { get; set; }
        public bool AutoStart { get; set; }
        public int ArchiveLimit { get; set; }
        public Certificate ActiveCertificate { get; set; }
        public List<Certificate> AvailableCertificates { get; set; }
    }
}
