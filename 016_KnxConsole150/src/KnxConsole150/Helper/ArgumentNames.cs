/*
 * Holds the names of two command-line arguments as constants.
 */
namespace KnxConsole150.Helper
{
    class ArgumentNames
    {
        internal const string PORT = "port";
        internal const string CONFIGMODE = "configmode";
    }
}
