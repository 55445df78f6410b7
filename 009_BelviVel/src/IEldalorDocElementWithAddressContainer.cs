/*
 * Declares contracts for named elements carrying an unsigned address, and for containers holding
 * them with plain, indexed and ordered insertion plus free-address lookup.
 */
using System.Collections.Generic;

namespace BelviVel
{
    public interface IEldalorDocElementWithAddress
    {
        string Name { get; set; }
        uint Address { get; set; }
    }

    public interface IEldalorDocElementWithAddressContainer
    {
        List<EldalorDocBase> Children { get; set; }
        void Add(EldalorDocBase eldalorDoc);

        void InternalInsertAt(int index, EldalorDocBase eldalorDoc);
        bool SortedInsert(IEldalorDocElementWithAddress insertEldalorDocRange);

        uint GetNextFreeAddress(uint targetAddress);
    }
}
