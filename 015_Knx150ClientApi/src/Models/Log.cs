/*
 * One logged message: its ID, type, time, source and payload kept as a string.
 */
using System;

namespace Knx150ClientApi.Models
{
    public class Log
    {
        public Guid MessageID { get; set; }
        public string MessageType { get; set; }
        public DateTime Time { get; set; }
        public string Source { get; set; }
        public string Payload { get; set; }
    }
}
