/*
 * Assigns a key ring by name to the router with this Guid.
 */
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json;
using System;

namespace Knx150ClientApi.Payloads
{
    public class SetKeyRingPayload : Payload
    {
        [JsonProperty]
        public string KeyRingName { get; set; }

        [JsonProperty]
        public Guid RouterID { get; set; }
    }
}
