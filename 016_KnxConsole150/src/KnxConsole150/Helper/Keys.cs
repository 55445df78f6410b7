namespace KnxConsole150.Helper
{
    /// <summary>
    /// Property names of a websocket message (Knx150ClientApi.Message).
    /// </summary>
    class Keys
    {
        internal const string MESSAGEID = "MessageID";
        internal const string MESSAGETYPE = "MessageType";
        internal const string PAYLOAD = "Payload";
    }
}
