namespace Vis.Lotse.SymConSchemas
{
    /// <summary>
    /// A KNX group address in three levels: main group / middle group / sub group. Two addresses
    /// with the same three groups are equal.
    /// </summary>
    public sealed class KnxGroupAddress
    {
        private readonly uint mainGroup;
        private readonly uint middleGroup;
        private readonly uint subGroup;

        public KnxGroupAddress(uint mainGroup, uint middleGroup, uint subGroup)
        {
            this.mainGroup = mainGroup;
            this.middleGroup = middleGroup;
            this.subGroup = subGroup;
        }

        public override bool Equals(object obj)
        {
            KnxGroupAddress other = obj as KnxGroupAddress;
            return other != null && other.mainGroup == mainGroup && other.middleGroup == middleGroup && other.subGroup == subGroup;
        }

        public override int GetHashCode()
        {
            return (int)((mainGroup << 16) ^ (middleGroup << 8) ^ subGroup);
        }
    }
}
