using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EsfAEventLib;
using System.Globalization;

/// <summary>
/// Converter to read EsfAEvent from a JSON string.
/// </summary>
internal sealed class EsfAEventConverter : Newtonsoft.Json.JsonConverter
{
    /// <summary>
    /// The date format is loaded once per process and shared by event and value-variant timestamps,
    /// so both must use the same layout.
    /// </summary>
    private static readonly string format = ResourceStrings.GetString(297064326);

    /// <summary>
    /// Makes sure we convert only our type and nothing else.
    /// </summary>
    /// <param name="objectType">Current object type to convert</param>
    /// <returns>True if we can handle that type.</returns>
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(EsfAEvent);
    }

    /// <summary>
    /// Reads a EsfAEventLib.EsfAEvent from its json format.
    /// </summary>
    /// <param name="reader">The reader from the JSON text.</param>
    /// <param name="objectType">Object type is EsfAEventLib.EsfAEvent</param>
    /// <param name="existingValue">Uninitialized object value</param>
    /// <param name="serializer">JSON serializer</param>
    /// <returns>Object</returns>
    public override object ReadJson(JsonReader reader,
                                    Type objectType, object existingValue,
                                    JsonSerializer serializer)
    {
        // Load JObject from stream
        JObject jsonObject = JObject.Load(reader);

        EsfAEvent esfAEvent = new EsfAEvent();
        // If any required property is missing, an empty EsfAEvent is returned instead of throwing,
        // so callers get a default object for malformed input.
        if (CheckValidEvent(jsonObject))
        {
            // Create list of ValueVariants and add content
            var list = new List<ValueVariant>();
            var valueVariants = jsonObject["ValueVariants"];
            if (valueVariants != null)
            {
                // Only the first entry of ValueVariants is read; any further entries are ignored,
                // and an empty array makes this indexer throw.
                list.Add(ReadValueVariantFromJToken(valueVariants[0]));
            }

            // This replaces the empty event above; if any field fails to parse, the result is
            // still an empty event, not a partial one.
            esfAEvent = ReadEsfEventFromJToken(jsonObject, list);
        }

        return esfAEvent;
    }

    /// <summary>
    /// Check if all properties can be parsed from the input string.
    /// </summary>
    /// <param name="jObject">The JSON object.</param>
    /// <returns>True if check was successful otherwise false</returns>
    private bool CheckValidEvent(JObject jObject)
    {
        // Only presence is checked here, not content; a property with a JSON null value still
        // passes and is caught later by the parse step.
        if (jObject["ObjectID"] != null && jObject["TimeStamp"] != null && jObject["DomID"] != null
         && jObject["Category"] != null && jObject["Reason"] != null && jObject["ValueGUID"] != null
         && jObject["ValueVariants"] != null && jObject["ValueDWORD"] != null && jObject["VersionNumber"] != null
         && jObject["ValueIdentifier"] != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Read ValueVariant from JsonToken.
    /// </summary>
    /// <param name="jtoken">The Jtoken.</param>
    /// <returns>The ValueVariant.</returns>
    private ValueVariant ReadValueVariantFromJToken(JToken jtoken)
    {
        // TimeStamp is required on the variant token and throws if absent, while Quality may be
        // missing and then simply fails TryParse.
        string dateString = jtoken["TimeStamp"].ToString();
        string quality = jtoken["Quality"]?.ToString();

        ValueVariant valueVariant = new ValueVariant();
        // check if TimeStamp and Quality can be parsed, otherwise an empty ValueVariant is returned
        if (Enum.TryParse(quality, out Quality valueQuality) && DateTime.TryParseExact(dateString, format, null, DateTimeStyles.AdjustToUniversal, out DateTime valueTimestamp))
        {
            // Value, Description and Name are read without null checks and throw if the variant
            // token lacks them.
            valueVariant = new ValueVariant
            {
                Value = jtoken["Value"].ToString(),
                TimeStamp = valueTimestamp,
                Quality = valueQuality,
                Description = jtoken["Description"].ToString(),
                Name = jtoken["Name"].ToString()
            };
        }

        return valueVariant;
    }

    /// <summary>
    /// Reads an EsfEvent from a JOBJECT and List of ValueVariants
    /// </summary>
    /// <param name="jsonObject">JOBJECT as input</param>
    /// <param name="valueVariants">List of ValueVariants</param>
    /// <returns>Esf event</returns>
    private EsfAEvent ReadEsfEventFromJToken(JObject jsonObject, List<ValueVariant> valueVariants)
    {
        EsfAEvent esfEvent;
        string objectID = jsonObject["ObjectID"].ToString();
        string dateString = jsonObject["TimeStamp"].ToString();
        string domainID = jsonObject["DomID"].ToString();
        string category = jsonObject["Category"].ToString();
        string reason = jsonObject["Reason"].ToString();
        string valueGUID = jsonObject["ValueGUID"].ToString();
        esfEvent = new EsfAEvent();
        // check if all values can be parsed
        if (Enum.TryParse(reason, out Reason eventReason) && Enum.TryParse(category, out Category eventCategory) && DateTime.TryParseExact(dateString, format, null, DateTimeStyles.AdjustToUniversal, out DateTime eventTimeStamp) && Guid.TryParse(objectID, out Guid eventObjectID) && Guid.TryParse(domainID, out Guid eventDomainID) && Guid.TryParse(valueGUID, out Guid eventValueGUID))
        {
            esfEvent = new EsfAEvent
            {
                ObjectID = eventObjectID,
                TimeStamp = eventTimeStamp,
                DomID = eventDomainID,
                Category = eventCategory,
                Reason = eventReason,
                ValueGUID = eventValueGUID,
                ValueVariants = valueVariants,
                ValueDWORD = jsonObject["ValueDWORD"].ToString(),
                VersionNumber = jsonObject["VersionNumber"].ToString(),
                ValueIdentifier = jsonObject["ValueIdentifier"].ToString()
            };
        }
        return esfEvent;
    }


    /// <summary>
    /// Writing an EsfAEvent is not supported.
    /// </summary>
    /// <param name="writer">The JSON writer</param>
    /// <param name="value">Object value</param>
    /// <param name="serializer">JSON serializer</param>
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        // The converter is read-only; serializing an EsfAEvent through it always throws.
        throw new NotSupportedException();
    }
}
