/*
 * Interface kinds; None is 0, so an unset value means no interface.
 */
namespace Knx150ClientApi.Models
{
    public enum InterfaceType
    {
        None = 0,
        Router = 1,
        Tunnel = 2,
        USB = 3,
        IpSecure = 4,
    }
}
