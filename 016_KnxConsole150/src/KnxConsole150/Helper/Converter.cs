using Knx.Bus.Common;
using Knx.Bus.Common.Exceptions;
using Knx150ClientApi.FalconModels;
using System;

namespace KnxConsole150.Helper
{
    /// <summary>
    /// Maps Falcon results to the client API's BusConnectionDetail by name.
    /// </summary>
    static class Converter
    {
        internal static BusConnectionDetail ToBusConnectionDetail(CheckCommunicationResult result)
        {
            return (BusConnectionDetail)Enum.Parse(typeof(BusConnectionDetail), result.ToString());
        }

        internal static BusConnectionDetail ToBusConnectionDetail(ConnectorException.Reason reason)
        {
            return (BusConnectionDetail)Enum.Parse(typeof(BusConnectionDetail), reason.ToString());
        }
    }
}
