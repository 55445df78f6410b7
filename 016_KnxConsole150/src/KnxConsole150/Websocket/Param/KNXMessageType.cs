namespace KnxConsole150.Websocket.Param
{
    /// <summary>
    /// Message kinds the server itself puts into the send queues, beside the client API's
    /// WriteRequest and ReadRequest (Knx150ClientApi.FalconModels.KNXMessageType). The router
    /// thread acts on those two only, so these reach no bus.
    /// </summary>
    static class KNXMessageType
    {
        internal const Knx150ClientApi.FalconModels.KNXMessageType Message_DeviceDiscovery = (Knx150ClientApi.FalconModels.KNXMessageType)2;
    }
}
