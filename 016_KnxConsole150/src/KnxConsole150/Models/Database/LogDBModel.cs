/*
 * Defines two stored shapes. The first is a log entry keyed by a Guid that records message type,
 * source, payload text and time. The second holds a row count and an average size figure.
 */
using KnxConsole150.Helper;
using Knx150ClientApi.Models;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel.DataAnnotations;

namespace KnxConsole150.Models.Database
{
    public class LogDBModel
    {
        public LogDBModel()
        {
        }

        [Key]
        public Guid MessageID { get; set; }

        public string MessageType { get; set; }

        /// <summary>
        /// The column type has no zone, so any offset or DateTime kind is lost on storage.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column(TypeName = "timestamp without time zone")]
        public DateTime Time { get; set; }

        public string Source { get; set; }

        public string Payload { get; set; }
    }

    public class LogSizeModel
    {
        public LogSizeModel()
        {
        }

        public long row_count { get; set; }
        public decimal average_size { get; set; }
    }
}
