/*
 * Kinds of connector: IP tunneling, IP routing, USB or IP secure.
 */
namespace Knx150ClientApi.FalconModels.ConnectorInfo
{
    public enum ConnectorInfoType
    {
        IpTunneling = 0,
        IpRouting = 1,
        Usb = 2,
        IpSecure = 3,
    }
}
