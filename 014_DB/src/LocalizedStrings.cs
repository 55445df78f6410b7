/// <summary>
/// Static methods each return a fixed string literal; the class holds no state, and its constructor
/// does nothing.
/// </summary>
internal sealed class LocalizedStrings
{
    public LocalizedStrings()
    {
    }

    /// <summary>
    /// These return the names of the settings that GatewayHost.GetConfigValue reads.
    /// </summary>
    internal static string GetUploadIntervalKey()
    {
        return "TorlaLix.config";
    }

    internal static string GetExportIntervalKey()
    {
        return "TorlaLix.log";
    }

    internal static string GetCheckConnectionKey()
    {
        return "Logging.config";
    }

    internal static string GetUseHttpKey()
    {
        return "TorlaLix";
    }

    internal static string GetTelemetryFilterKey()
    {
        return "DalnoRa";
    }
}
