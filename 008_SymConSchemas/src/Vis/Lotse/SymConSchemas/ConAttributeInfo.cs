using System.Collections.Generic;

namespace Vis.Lotse.SymConSchemas
{
    /// <summary>
    /// A connection attribute of a connection attribute configuration, as given by
    /// <see cref="ISymConSchema.GetConnectionAttributeInfos"/>.
    /// </summary>
    public sealed class ConAttributeInfo
    {
        private string lowValue;
        private uint highValue;
        private List<string> reqConAttrConfNames = new List<string>();
        private List<string> dpTypeNames = new List<string>();

        /// <param name="connectionAttribute">The connection attribute name.</param>
        /// <param name="isEnabled">Not kept.</param>
        /// <param name="isVisible">Not kept.</param>
        /// <param name="isLocked">Not kept.</param>
        /// <param name="isReadOnly">Not kept.</param>
        /// <param name="statusConnectionAttribute">The attribute used for a status connection, or empty.</param>
        /// <param name="description">Not kept.</param>
        /// <param name="label">Not kept.</param>
        /// <param name="items">Not kept; the required configurations are added one by one.</param>
        /// <param name="keys">Not kept.</param>
        internal ConAttributeInfo(string connectionAttribute, bool isEnabled, bool isVisible, bool isLocked, bool isReadOnly, string statusConnectionAttribute, string description, string label, IList<ScopeNode> items, HashSet<string> keys)
        {
            ConnectionAttribute = connectionAttribute;
            StatusConnectionAttribute = statusConnectionAttribute;
        }

        public string ConnectionAttribute { get; private set; }

        public string StatusConnectionAttribute { get; private set; }

        internal void SetLowValue(string value)
        {
            lowValue = value;
        }

        internal void SetHighValue(uint value)
        {
            highValue = value;
        }

        internal void AddReqConAttrConfName(string name)
        {
            reqConAttrConfNames.Add(name);
        }

        internal void AddDpTypeName(string name)
        {
            dpTypeNames.Add(name);
        }
    }
}
