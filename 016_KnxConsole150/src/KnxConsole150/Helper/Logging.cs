using Newtonsoft.Json.Linq;
using System;

namespace KnxConsole150.Helper
{
    /// <summary>
    /// Builds the JSON entries written to the console and the log table.
    /// </summary>
    static class Logging
    {
        internal static JObject getJsonForException(Exception ex)
        {
            JObject json = new JObject
            {
                ["Type"] = ex.GetType().FullName,
                ["Message"] = ex.Message,
                ["Source"] = ex.Source,
                ["StackTrace"] = ex.StackTrace,
                ["Time"] = DateTime.UtcNow
            };
            if (ex.InnerException != null)
            {
                json["InnerException"] = getJsonForException(ex.InnerException);
            }
            return json;
        }

        internal static JObject getJsonForMessage(string message, string source)
        {
            return new JObject
            {
                [Keys.MESSAGEID] = Guid.NewGuid(),
                [Keys.MESSAGETYPE] = "Information",
                ["Source"] = source,
                ["Message"] = message,
                ["Time"] = DateTime.UtcNow
            };
        }
    }
}
