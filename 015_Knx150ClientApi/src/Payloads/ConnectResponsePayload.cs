/*
 * Router list answering a connect; the constructor creates an empty list, so the Routers of a new
 * instance is not null.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads
{
    public class ConnectResponsePayload : Payload
    {
        [JsonProperty]
        public List<KnxInterface> Routers { get; set; }

        public ConnectResponsePayload()
        {
            Routers = new List<KnxInterface>();
        }
    }
}
