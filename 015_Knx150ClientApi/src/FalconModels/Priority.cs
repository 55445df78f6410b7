/*
 * Message priority levels coded 0 to 3, with System as the default value.
 */
namespace Knx150ClientApi.FalconModels
{
    public enum Priority
    {
        System = 0,
        High = 1,
        Alarm = 2,
        Low = 3,
    }
}
