/*
 * Separates writing a value from asking for a read, with fixed codes.
 */
namespace Knx150ClientApi.FalconModels
{
    public enum KNXMessageType
    {
        WriteRequest = 0,
        ReadRequest = 1,
    }
}
