/*
 * Lists reasons an A/E-event was raised; StringEnumConverter makes JSON use these member names, so
 * renaming one changes the JSON text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EsfAEventLib
{
    // Motivation of the A/E-event.
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Reason
    {
        ValueRead,
        ValueWrite,
        ValueWriteReadCmd,
        ValueGetUpdate,
        ArchiveRead,
        ArchiveDelete,
        ArchiveCompact,
        ValueChange,
        ValueResponse,
        ValueResponseFromCache,
        ArchiveResponse,
        DeviceChange,
        EVENT_SPONTANEOUS
    }
}
