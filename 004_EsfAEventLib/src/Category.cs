/*
 * Defines the A/E-event categories; the StringEnumConverter attribute makes JSON carry each
 * member's name, not its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EsfAEventLib
{
    // Category of the A/E-event.
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Category
    {
        FacilityStation,
        FacilityPV,
        FacilityProcesss,
        FacilityAlarm,
        FacilityDevice,
        SETPOINT
    }
}
