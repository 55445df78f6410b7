/*
 * Router list and search flag for discovery; both serialize under Newtonsoft's opt-out default
 * without attributes.
 */
using Knx150ClientApi.FalconModels;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads
{
    public class DiscoveryRequestPayload : Payload
    {
        public List<KnxInterface> Routers { get; set; }
        public bool SearchForRouters { get; set; }
    }

    
}
