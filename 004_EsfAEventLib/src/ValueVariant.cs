/*
 * Holds one value of an A/E-event with its name, time, quality and description.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EsfAEventLib
{
    public class ValueVariant
    {
        [JsonProperty]
        public string Value { get; set; }

        [JsonProperty]
        public Dictionary<string, string> ValueParts { get; set; }

        /// <summary>
        /// Unlike the event timestamp, the factory leaves a default value here unchanged.
        /// </summary>
        [JsonProperty]
        public DateTime TimeStamp { get; set; }

        [JsonProperty]
        public Quality Quality { get; set; }

        [JsonProperty]
        public string Description { get; set; }

        [JsonProperty]
        public string Name { get; set; }

    }
}
