/*
 * Severity levels Status, Warning and Error, with Status as the default zero.
 */
namespace Knx150ClientApi.Models
{
    public enum StatusType
    {
        Status = 0,
        Warning = 1,
        Error = 2,
    }
}
