/*
 * One tunneling slot of an IP interface; ID and address are dropped from JSON when null, while the
 * int Status is always written.
 */
using Newtonsoft.Json;
using System;

namespace Knx150ClientApi.FalconModels
{
    public class TunnelingSlot
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Guid? ID { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string IndividualAddress { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Int32 Status { get; set; }
    }
}
