/*
 * Holds one A/E-event as EsfAEventJSONReader reads and writes it; EsfAEventFactory sets every
 * property.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EsfAEventLib
{
    public class EsfAEvent
    {
        [JsonProperty]
        public Guid ObjectID { get; set; }

        /// <summary>
        /// The factory replaces a default timestamp with DateTime.UtcNow when it builds an event.
        /// </summary>
        [JsonProperty]
        public DateTime TimeStamp { get; set; }

        [JsonProperty]
        public Guid DomID { get; set; }

        [JsonProperty]
        public Category Category { get; set; }

        [JsonProperty]
        public Reason Reason { get; set; }

        [JsonProperty]
        public Guid ValueGUID { get; set; }

        /// <summary>
        /// Factory overloads given one value or variant store it as a one-element list.
        /// </summary>
        [JsonProperty]
        public List<ValueVariant> ValueVariants { get; set; }

        [JsonProperty]
        public string ValueDWORD { get; set; }

        [JsonProperty]
        public string VersionNumber { get; set; }

        [JsonProperty]
        public string ValueIdentifier { get; set; }

    }
}
