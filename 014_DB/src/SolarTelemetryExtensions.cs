using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

/// <summary>
/// Lets a message log itself: "text".Log&lt;T&gt;(level) goes to SolarTelemetry.Log&lt;T&gt; with the
/// caller's method, file and line.
/// </summary>
internal static class SolarTelemetryExtensions
{
    internal static void Log<T>(this string strContext, LogLevel logLevel, string info = null, JObject oProps = null, Exception e = null,
        StackTrace StackTrace = null, [CallerMemberName] string strMethod = null, [CallerFilePath] string strFile = null, [CallerLineNumber] int iLine = 0) where T : class
    {
        SolarTelemetry.Log<T>(strContext, logLevel, info, oProps, e, StackTrace, strMethod, strFile, iLine);
    }
}
