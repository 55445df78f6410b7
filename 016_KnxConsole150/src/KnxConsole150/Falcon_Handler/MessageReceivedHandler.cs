/*
 * Delegate signature for handlers that receive a router message with its sender.
 */
using Knx150ClientApi.FalconModels;

namespace KnxConsole150.Falcon_Handler {
    internal delegate void MessageReceivedHandler(object sender, FromRouterMessageModel message);
}
