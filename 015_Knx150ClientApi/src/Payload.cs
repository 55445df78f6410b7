/*
 * Empty base for all payloads, sent bare when a message needs no data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Knx150ClientApi
{
    public class Payload
    {
        public Payload() { }
    }
}
