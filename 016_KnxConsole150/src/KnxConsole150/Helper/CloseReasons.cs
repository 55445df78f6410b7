namespace KnxConsole150.Helper
{
    /// <summary>
    /// Close descriptions sent to websocket clients.
    /// </summary>
    class CloseReasons
    {
        internal const string EXIT_REASON = "Server is shutting down";
    }
}
