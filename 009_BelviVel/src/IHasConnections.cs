namespace BelviVel
{
     /// <summary>
     /// As seen by his children.
     /// </summary>
    public interface IHasConnections
    {
        string StrGUID { get; set; }
        string Name { get; set; }
        EldalorDocBase Parent { get; set; }
        /// <summary>
        /// Must never be left unset on an implementer, as the code's own note says it is required
        /// by definition.
        /// </summary>
        EldalorDocConnections Connections { get; set; } // it does NOT need it, it MUST have it by definition
        string ConnectionName { get; set; }
        /// <summary>
        /// Read-only; derived by the implementer, not assigned.
        /// </summary>
        bool IsConnected { get; }
    }
}
