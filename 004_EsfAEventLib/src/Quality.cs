/*
 * Lists quality states for a ValueVariant; StringEnumConverter writes and reads them in JSON by
 * name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EsfAEventLib
{
    // Quality of the A/E-event.
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Quality
    {
        QualityBad,
        QualityUncertain,
        /// <summary>
        /// QualityGood is the quality EsfAEventFactory uses when none is given.
        /// </summary>
        QualityGood,
        QualityConfigError,
        QualityNotConnected,
        QualityDeviceFailure,
        QualitySensorFailure,
        QualityLastKnown,
        QualityCommFailure,
        QualityOutOfService,
        QualityLastUsable,
        QualitySensorCal,
        QualityEguExceeded,
        QualitySubNormal,
        QualityLocalOverride,
        PRELIMINARY
    }
}
