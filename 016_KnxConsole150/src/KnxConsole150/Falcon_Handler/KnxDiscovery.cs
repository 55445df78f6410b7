using Knx.Bus.Common.Configuration;
using Knx.Bus.Common.KnxIp;
using Knx150ClientApi.FalconModels;
using Knx150ClientApi.FalconModels.ConnectorInfo;
using Knx150ClientApi.Models;
using KnxConsole150.Queue_Management;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KnxConsole150.Falcon_Handler
{
    /// <summary>
    /// Turns discovery results into KnxInterfaces for the clients. An interface already in the
    /// database (same HardwareID, or same USB device) is returned as stored.
    /// </summary>
    internal class KnxDiscovery
    {
        internal List<KnxInterface> getKnxInterfaceFromDiscoveryResult(KnxUsbDeviceInfo[] devices)
        {
            List<KnxInterface> stored = QueueManagement.GetRoutersFromDB();
            List<KnxInterface> result = new List<KnxInterface>();
            foreach (KnxUsbDeviceInfo device in devices ?? new KnxUsbDeviceInfo[0])
            {
                KnxInterface known = stored.FirstOrDefault(r => r.InterfaceType == InterfaceType.USB && r.UsbDeviceID == device.DeviceId);
                result.Add(known ?? new KnxInterface
                {
                    ID = Guid.NewGuid(),
                    Name = device.DisplayName,
                    HardwareID = device.DeviceId,
                    InterfaceType = InterfaceType.USB,
                    UsbDeviceID = device.DeviceId,
                    UsbDevicePath = device.DevicePath,
                    ExistsInDatabase = false,
                    ConnectorInfo = new UsbConnectorInfo
                    {
                        ConnectorType = ConnectorInfoType.Usb,
                        DeviceId = device.DeviceId,
                        DevicePath = device.DevicePath
                    }
                });
            }
            return result;
        }

        internal List<(KnxInterface ki, DiscoveryResult result)> getKnxInterfaceFromDiscoveryResult(DiscoveryResult[] results)
        {
            List<KnxInterface> stored = QueueManagement.GetRoutersFromDB();
            var list = new List<(KnxInterface ki, DiscoveryResult result)>();
            foreach (DiscoveryResult found in results ?? new DiscoveryResult[0])
            {
                string hardwareId = found.MacAddress?.ToString();
                KnxInterface known = stored.FirstOrDefault(r => r.HardwareID == hardwareId);
                if (known == null)
                {
                    bool router = found.AdapterType == AdapterTypes.Router;
                    known = new KnxInterface
                    {
                        ID = Guid.NewGuid(),
                        Name = found.FriendlyName,
                        HardwareID = hardwareId,
                        IPAddress = found.ControlEndpoint?.Address.ToString(),
                        IPPort = (short?)found.ControlEndpoint?.Port,
                        UseNat = false,
                        IndividualAddress = found.IndividualAddress?.ToString(),
                        InterfaceType = router ? InterfaceType.Router : InterfaceType.Tunnel,
                        ExistsInDatabase = false,
                        ConnectorInfo = router
                            ? new IpRoutingConnectorInfo { ConnectorType = ConnectorInfoType.IpRouting, MulticastAddress = found.ControlEndpoint?.Address.ToString() }
                            : new IpTunnelingConnectorInfo { ConnectorType = ConnectorInfoType.IpTunneling, IpAddress = found.ControlEndpoint?.Address.ToString(), Port = (ushort?)found.ControlEndpoint?.Port }
                    };
                }
                list.Add((known, found));
            }
            return list;
        }
    }
}
