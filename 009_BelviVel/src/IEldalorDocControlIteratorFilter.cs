using System.Linq;


namespace BelviVel
{
    /// <summary>
    /// Interface representing an EldalorDocControl from the perspective of an IEldalorDocElementIterator.
    /// </summary>
    public interface IEldalorDocControlIteratorFilter
    {
        /// <summary>
        /// Returns true when the control should be kept by the iterator using this filter.
        /// </summary>
        bool Match(EldalorDocControl Ctrl);
    }
}
