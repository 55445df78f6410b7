using System.Collections.Generic;

namespace Vis.Lotse.SymConSchemas
{
    /// <summary>
    /// One connection attribute of a sym con, as found by <see cref="ISymConSchema.GetMatchingConf"/>:
    /// its address info (group address tag), or, when it has none, the names it is matched by.
    /// </summary>
    public sealed class MatchingConf
    {
        /// <param name="addressInfo">The group address tag, or null.</param>
        /// <param name="connectionAttribute">The connection attribute name.</param>
        /// <param name="index">The sym con number, or -1.</param>
        /// <param name="isEnabled">Not kept.</param>
        /// <param name="isVisible">Not kept.</param>
        /// <param name="useForStatus">True when the attribute serves the status connection.</param>
        /// <param name="isReadOnly">Not kept.</param>
        /// <param name="statusConnectionAttribute">The attribute used for a status connection.</param>
        /// <param name="description">Not kept.</param>
        /// <param name="label">Not kept.</param>
        /// <param name="dataPointType">Not kept.</param>
        /// <param name="dataPointSubType">Not kept.</param>
        /// <param name="accessRight">Not kept.</param>
        /// <param name="revision">Not kept.</param>
        /// <param name="knxGroupAddress">The group address parsed from the tag, or null.</param>
        public MatchingConf(string addressInfo, string connectionAttribute, int index, bool isEnabled, bool isVisible, bool useForStatus, bool isReadOnly, string statusConnectionAttribute, string description, string label, string dataPointType, string dataPointSubType, string accessRight, uint revision, KnxGroupAddress knxGroupAddress)
        {
            AddressInfo = addressInfo;
            ConnectionAttribute = connectionAttribute;
            Index = index;
            UseForStatus = useForStatus;
            StatusConnectionAttribute = statusConnectionAttribute;
            KnxGroupAddress = knxGroupAddress;
            MatchNames = new List<string>();
        }

        public string AddressInfo { get; private set; }

        public IList<string> MatchNames { get; private set; }

        public string ConnectionAttribute { get; private set; }

        public string StatusConnectionAttribute { get; private set; }

        public bool UseForStatus { get; private set; }

        public int Index { get; private set; }

        public KnxGroupAddress KnxGroupAddress { get; private set; }
    }
}
