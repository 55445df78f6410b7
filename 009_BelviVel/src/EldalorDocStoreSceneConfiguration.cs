/*
 * Configures a connection channel for storing scenes. Its validity check accepts either a pair of
 * direct connections or indirect connections under a named connection.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocStoreSceneConfiguration : EldalorDocGenericConnectionChannelConf
    {
        public EldalorDocStoreSceneConfiguration() : base(string.Empty, null)
        {
        }

        public EldalorDocStoreSceneConfiguration(string name, string connectionName, EldalorDocBase parent)
            : base(name, connectionName, parent)
        {
        }

        public EldalorDocStoreSceneConfiguration(string name, EldalorDocBase parent) : base(name, parent)
        {
        }

        #region abstract members

        public override bool IsValidConnection()
        {
            var directConnectionMode = Connections.UsesDirectConnections();
            // Direct mode needs exactly two children with at least one valid. With the
            // short-circuit ||, the second child is checked only when the first is not valid, and
            // three direct children fail whatever their state.
            var onlySceneDriven = directConnectionMode && Connections.Children.Count == 2
                                  && ((Connections.Children[0] as EldalorDocKnxGaConnection).IsValid() ||
                                      (Connections.Children[1] as EldalorDocKnxGaConnection).IsValid());

            // Indirect mode needs at least one child and a non-empty ConnectionName; an empty name
            // fails even with many children.
            var indirectMode = !directConnectionMode && Connections.Children.Count > 0 &&
                               !string.IsNullOrEmpty(ConnectionName);

            return onlySceneDriven || indirectMode;
        }

        #endregion
    }
}
