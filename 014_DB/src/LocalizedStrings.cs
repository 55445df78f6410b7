internal sealed class LocalizedStrings
{
    public LocalizedStrings()
    {
    }

    /// <summary>
    /// These return fixed names for config files, log files and application identifiers.
    /// </summary>
    internal static string GetTextOne()
    {
        return "TorlaLix.config";
    }

    internal static string GetTextTwo()
    {
        return "TorlaLix.log";
    }

    internal static string GetTextThree()
    {
        return "Logging.config";
    }

    internal static string GetTextFour()
    {
        return "TorlaLix";
    }

    internal static string GetTextFive()
    {
        return "DalnoRa";
    }
}
