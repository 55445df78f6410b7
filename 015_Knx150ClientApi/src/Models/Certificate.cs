/*
 * Names a certificate and its thumbprint for configuration payloads.
 */
using Newtonsoft.Json;

namespace Knx150ClientApi.Models
{
    public class Certificate
    {
        public string Name { get; set; }
        public string Thumbprint { get; set; }
    }
}
