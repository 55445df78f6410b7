/*
 * Requests a page of logs by start position, count and search text.
 */
namespace Knx150ClientApi.Payloads.DatabaseOperations
{
    public class GetLogsRequestPayload : Payload
    {
        public int Start { get; set; }
        public int Count { get; set; }
        public string Search { get; set; }
    }
}
