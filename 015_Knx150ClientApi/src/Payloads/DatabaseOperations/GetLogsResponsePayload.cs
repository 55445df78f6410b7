/*
 * Returned logs plus the counts of all available logs and of those matching the filter.
 */
using Knx150ClientApi.Models;
using System.Collections.Generic;

namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class GetLogsResponsePayload : Payload
    {
        public List<Log> Logs { get; set; }
        public int AvailableLogs { get; set; }
        public int FilteredLogs { get; set; }
    }
}
