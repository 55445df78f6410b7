using System;
using log4net;

namespace BelviVel {
/// <summary>
/// This class represents a ELDALOR navigator document time switch channel configuration which wraps up a timeswitch control.
/// </summary>
[Serializable]
public class EldalorDocTimeSwitchConfiguration : EldalorDocGenericConnectionChannelConf {
    //--------------------------------------------------------------------
public EldalorDocTimeSwitchConfiguration()
  : base(string.Empty, null)
{
}
    //--------------------------------------------------------------------
public EldalorDocTimeSwitchConfiguration(string name, string connectionName, EldalorDocBase parent)
  : base(name, connectionName, parent)
{
}
    //--------------------------------------------------------------------
public EldalorDocTimeSwitchConfiguration(string name, EldalorDocBase parent)
  : base(name, parent)
{
}
    //--------------------------------------------------------------------
    /// <summary>
/// \ingroup valid_connections
/// \{
/// See EldalorDocControl::IsValidConnection() for why this is so complicated...
/// </summary>
/// \}
public override bool IsValidConnection() {
    // Only a direct connection or a reused, named connection counts as valid. Anything else,
    // including an empty connection list, gives false.
    bool bUsesDirectConnections = Connections.UsesDirectConnections();

    // The && short-circuits, so the first child is read only when direct connections are in use.
    bool bUsesDirectTimeSwitchConnection =
        bUsesDirectConnections && (Connections.Children[0] as EldalorDocKnxGaConnection).IsValid();

    // A reused connection needs at least one connection entry and a non-empty connection name.
    bool bUsesReusedConnection = false == bUsesDirectConnections
        && Connections.Children.Count > 0 && false == string.IsNullOrEmpty(ConnectionName);

    return bUsesDirectTimeSwitchConnection || bUsesReusedConnection;
}
    //--------------------------------------------------------------------
}
} // end of namespace
