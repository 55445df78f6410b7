/*
 * Builds structured log entries and a delimited telemetry line. Log resolves a typed logger from
 * the host's service provider and builds a JSON object from the call's context, message,
 * properties, exception, stack and caller location, using GetFullString and ExceptionToJson. It
 * passes that object's text to the logger behind a UTC timestamp prefix. Separately,
 * SetPrimaryToken and SetSecondaryToken store two JSON tokens in a shared static tuple. Once both
 * are set, EmitSnapshot joins a local timestamp, selected fields of each token and nineteen energy
 * readings into one separator-terminated line, passes it to WriteMessage and clears the tuple. All
 * state is static and shared by every caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

internal sealed class SolarTelemetry
{
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SolarTelemetry));

    /// <summary>
    /// Starts true so the first EnsureInitialized call writes its one-time message, then stays
    /// false.
    /// </summary>
    private static bool  firstTime      = true;
    /// <summary>
    /// When true, GetFullString reduces entries whose context contains a particular resource string
    /// to the context alone.
    /// </summary>
    private static bool  TracePropFlag  = false;

    internal static bool  IsFilterEnabled()
    {
        return TracePropFlag;
    }

    internal static void SetFilterEnabled(bool onOff)
    {
        TracePropFlag = onOff;
    }

    /// <summary>
    /// The static Log function for all logging
    /// </summary>
    internal static void Log<T>(string strContext, LogLevel logLevel, string info = null, JObject oProps = null, Exception e = null,
        StackTrace StackTrace = null, [CallerMemberName] string strMethod = null, [CallerFilePath] string strFile = null, [CallerLineNumber] int iLine = 0) where T : class
    {
        var logger = GatewayHost.GetServiceProvider().GetService<ILogger<T>>();
        // The JSON text is the log state, and the exception argument is null because any exception
        // is already embedded in the JSON. The formatter prepends a UTC timestamp, formatted with
        // a resource format string, and a separator. The logger is resolved from the service
        // provider on every call.
        logger.Log(logLevel, new EventId(1), GetFullString(strContext, logLevel, info, oProps, e, StackTrace, strMethod, strFile, iLine).ToString(), null, (state, t) => string.Concat(DateTime.UtcNow.ToString(ResourceStrings.GetString(297062885)), ResourceStrings.GetString(297062851), state.ToString()));
    }


    /// <summary>
    /// Create the big JObject for logging
    /// </summary>
    private static JObject GetFullString(string strContext, LogLevel logLevel, string info, JObject oProps, Exception e,
        StackTrace StackTrace, string strMethod, string strFile, int iLine)
    {
        JObject obj = new JObject();
        // The context is added first so that even a filtered entry keeps it.
        obj.Add(ResourceStrings.GetString(297061947), strContext);

        if (TracePropFlag == true)
        {
            // Returning here skips the exception, message, properties, stack and location for
            // matching contexts.
            if (strContext.Contains(ResourceStrings.GetString(297061941)))
            {
                return obj;
            }
        }

        if (e != null)
        {
            JObject exceptionJson = ExceptionToJson(e);
            obj.Add(ResourceStrings.GetString(297061967), exceptionJson);
        }

        if (info != null)
        {
            obj.Add(ResourceStrings.GetString(297062079), info);
        }

        if (oProps != null)
        {
            obj.Add(ResourceStrings.GetString(297062051), oProps);
        }

        if (StackTrace != null)
        {
            string stackText = string.Empty;
            // Each frame's text is followed by a separator, so a trace with three frames yields
            // three frame texts, each terminated by it, including the last.
            foreach (StackFrame frame in StackTrace.GetFrames())
            {
                stackText += frame.ToString() + ResourceStrings.GetString(297062037);
            }
            obj.Add(ResourceStrings.GetString(297062029), stackText);
        }

        // The compiler fills both caller values when the caller omits them, so this is skipped
        // only when a caller passes null explicitly. For example, strMethod "Start" and strFile
        // "C:\src\Host.cs" give "Start", the separator, then "Host.cs", since Path.GetFileName
        // drops the directory.
        if (strMethod != null && strFile != null)
        {

            string location = strMethod + ResourceStrings.GetString(297062140) + Path.GetFileName(strFile);
            obj.Add(ResourceStrings.GetString(297062121), location);
        }

        return obj;
    }


    internal static JObject ExceptionToJson(Exception e)
    {
        JObject obj = null;

        obj = new JObject();

        // A null exception yields an empty object rather than null.
        if (e != null)
        {
            obj.Add(ResourceStrings.GetString(297064398), e.GetType().Name);
            obj.Add(ResourceStrings.GetString(297062109), e.Message);
            string targetSiteName = (e.TargetSite == null) ? string.Empty : e.TargetSite.Name;
            obj.Add(ResourceStrings.GetString(297062095), targetSiteName);

            // These checks compare exact runtime types, so a subclass of any of these exceptions
            // gets only the common fields.
            if (e.GetType() == typeof(NullReferenceException))
            {
                obj.Add(ResourceStrings.GetString(297062200), (e as NullReferenceException).StackTrace);
            }
            if (e.GetType() == typeof(System.Net.WebSockets.WebSocketException))
            {
                obj.Add(ResourceStrings.GetString(297062191), (e as System.Net.WebSockets.WebSocketException).WebSocketErrorCode.ToString());
            }
            if (e.GetType() == typeof(System.Threading.Tasks.TaskCanceledException))
            {
                var flag = (e as System.Threading.Tasks.TaskCanceledException).CancellationToken.IsCancellationRequested;
                // The middle resource piece is inserted only when the exception's token did not
                // request cancellation, so the text tells the two cases apart.
                obj.Add(ResourceStrings.GetString(297062166), ResourceStrings.GetString(297062147) + ((flag == true) ? string.Empty : ResourceStrings.GetString(297062251)) + ResourceStrings.GetString(297062241));
            }

            if (e.InnerException != null)
            {
                // The recursion nests each inner exception as its own object, so a chain of three
                // exceptions gives three nested levels.
                obj.Add(ResourceStrings.GetString(297062231), ExceptionToJson(e.InnerException));
            }
        }
        return obj;
    }



    /// <summary>
    /// Holds the pending primary and secondary tokens. Item1 and Item2 are set independently and
    /// read together by EmitSnapshot. Because this is a mutable struct field, assigning an item
    /// changes the stored tuple in place.
    /// </summary>
    private static ValueTuple<JToken, JToken>  LogSenecErrorTup  = new ValueTuple<JToken, JToken>(null, null);

    internal static void  EmitSnapshot()
    {
        EnsureInitialized();

        // Both tokens must be present, because the summary methods read Type on each one. If only
        // one has been set, nothing is written and that token stays pending for a later call.
        if (LogSenecErrorTup.Item1 != null && LogSenecErrorTup.Item2 != null)
        {
            // Every field, including the timestamp, is followed by the same separator. When both
            // tokens are objects, the line therefore holds 1 + 5 + 4 + 19 = 29 fields. A token
            // that is not an object contributes no fields, which shifts the later columns left.
            WriteMessage(System.DateTime.Now.ToString() + ResourceStrings.GetString(297062330) + PrimaryTokenSummary() + SecondaryTokenSummary() + BuildEnergySnapshot());

            // Clearing after writing means each token pair is emitted once.
            ClearTokens();
        }
    }


    internal static void ClearTokens()
    {
        LogSenecErrorTup.Item1      =   null;
        LogSenecErrorTup.Item2      =   null;

    }

    internal static void SetPrimaryToken(JToken token)
    {
        LogSenecErrorTup.Item1      =   token;
    }


    internal static string PrimaryTokenSummary()
    {
        string summary = string.Empty;

        // A missing key gives a null token, which concatenates as an empty string. The object
        // branch therefore always contributes five separator-terminated fields, even when some
        // keys are absent.
        if (LogSenecErrorTup.Item1.Type == JTokenType.Object)
        {
            JObject jo =   LogSenecErrorTup.Item1 as JObject;

            summary +=   jo[ResourceStrings.GetString(297062322)] + ResourceStrings.GetString(297062330);
            summary +=   jo[ResourceStrings.GetString(297062318)] + ResourceStrings.GetString(297062330);
            summary +=   jo[ResourceStrings.GetString(297062288)] + ResourceStrings.GetString(297062330);
            summary +=   jo[ResourceStrings.GetString(297062284)] + ResourceStrings.GetString(297062330);
            summary +=   jo[ResourceStrings.GetString(297062398)] + ResourceStrings.GetString(297062330);
        }

        return summary;
    }

    internal static void SetSecondaryToken(JToken token)
    {
        LogSenecErrorTup.Item2      =   token;
    }

    internal static string SecondaryTokenSummary()
    {
        string summary = string.Empty;

        // Same pattern as PrimaryTokenSummary but with four fields. Item2 must be non-null here.
        if (LogSenecErrorTup.Item2.Type == JTokenType.Object)
        {
            JObject jo = LogSenecErrorTup.Item2 as JObject;

            summary +=   jo[ResourceStrings.GetString(297062376)] + ResourceStrings.GetString(297062330);
            summary +=   jo[ResourceStrings.GetString(297062367)] + ResourceStrings.GetString(297062330);
            summary +=   jo[ResourceStrings.GetString(297062349)] + ResourceStrings.GetString(297062330);
            summary +=   jo[ResourceStrings.GetString(297061436)] + ResourceStrings.GetString(297062330);
        }

        return summary;

    }

    internal static string BuildEnergySnapshot()
    {
        // Reads nineteen value-store entries in a fixed order, each followed by the separator.
        // This order defines the column layout after the token fields in the emitted line.
        var s = string.Empty;
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_LEVEL_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_VOLTAGE_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CURRENT_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEOUT_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEOUT_DAY).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEIN_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.BATTERY_CHARGEIN_DAY).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.HOUSECONSUMPTION_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.HOUSECONSUMPTION_DAY).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDIN_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDIN_DAY).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDOUT_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.GRID_FEEDOUT_DAY).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.POWER_PRODUCTION_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.POWER_PRODUCTION_DAY).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.POWER_SURPLUS_ACTUAL).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SAVING_COST).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SAVING_CO2).Value + ResourceStrings.GetString(297062330);
        s +=  GatewayHost.GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY).Value + ResourceStrings.GetString(297062330);

        return s;
    }

    internal static void EnsureInitialized()
    {
        if (firstTime == true)
        {
            WriteMessage(ResourceStrings.GetString(297061408) );

            firstTime = false;
        }
    }


    internal static void WriteMessage(string LogText)
    {
    }

}
