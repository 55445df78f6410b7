/*
 * Enum of the two KNX message kinds, write and read requests.
 */
namespace KnxConsole150.Models {
    internal enum KNXMessageType {
        WriteRequest,
        ReadRequest
    }
}
