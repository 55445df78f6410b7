using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NJsonSchema;

namespace EsfAEventLib
{
    /// <summary>
    /// The schema is loaded lazily and then kept for the process lifetime, so edits to the schema
    /// file take effect only after a restart.
    /// </summary>
    public static class EsfAEventJSONReader
    {
        // Path of the JSON Schema file.
        const string SCHEMA_PATH = "JsonSchema/EsfAEventJSONSchema.json";

        // Object representing the JSON Schema for the A-events.
        static JsonSchema schema;

        /// <summary>
        /// Determines if a JSON string is a valid A/E-event before deserializing it.
        /// </summary>
        /// <param name="json">JSON string to check and deserialize.</param>
        /// <returns>Task that contains the deserialized A/E-event on success, otherwise null.</returns>
        public static async Task<EsfAEvent> CheckEsfAEventJson(string json)
        {
            // Validation runs before deserializing, so a schema-invalid text never reaches the
            // converter and yields null rather than a partial event.
            if (await IsJsonValid(json))
            {
                try
                {
                    // A text that passes the schema can still fail here, for example on an enum
                    // name not defined in the C# enums.
                    return JsonConvert.DeserializeObject<EsfAEvent>(json);
                }
                catch (Exception) // Could not deserialize the JSON string.
                {
                   return null;
                }
            }
            
            // Callers cannot tell a schema failure from a deserialization failure; both give null.
            return null;
        }

        public static string CreateJson(EsfAEvent Event)
        {
            // The string converter writes enum names rather than numbers, so the output can match
            // the name-based enum values read back in.
            return JsonConvert.SerializeObject(Event, Formatting.Indented, new StringEnumConverter());
        }

        /// <summary>
        /// Validate a JSON string against the JSON schema for the A-events.
        /// </summary>
        /// <param name="json">String to validate.</param>
        /// <returns>True if valid, otherwise false.</returns>
        static async Task<bool> IsJsonValid(string json)
        {
            // Initialize the schema the first time this method is used.
            // Adding a JSON schema object for validation also uses a lot of CPU time so we only want to do it once.
            if (schema == null)
            {
                // A missing or unreadable schema file throws from here out of CheckEsfAEventJson;
                // it is not turned into null. The path is relative to the current working
                // directory.
                schema = await JsonSchema.FromJsonAsync(File.ReadAllText(SCHEMA_PATH));
            }

            // Validate the JSON against the schema.
            ICollection<NJsonSchema.Validation.ValidationError> errors = schema.Validate(json);

            // Return true if no errors were found in the JSON.
            return errors == null || errors.Count == 0;
        }
    }
}
