/*
 * States of a bus connection; Connected is 0, so it is the default value.
 */
namespace Knx150ClientApi.FalconModels
{
    public enum BusConnectionStatus
    {
        Connected = 0,
        Closed = 1,
        Broken = 2,
    }
}
