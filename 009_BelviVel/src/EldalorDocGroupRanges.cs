/*
 * Keeps group ranges under one parent, capped at 32 entries. Ranges can be inserted by address,
 * and lookups go down the main, middle and sub address levels. The static helpers work on any
 * address container. They find where a new address goes and the lowest free address in a bounded
 * range.
 */
using System.Collections;
using System.Collections.Generic;
namespace BelviVel
{
	[System.Serializable]
	public class EldalorDocGroupRanges : EldalorDocContainer, IEnumerable, IEldalorDocElementWithAddressContainer
	{
		public EldalorDocGroupRanges(EldalorDocBase parent) : base("", parent)
		{
		}
		/// <summary>
		/// Appends through Add without sorting by address.
		/// </summary>
		public override EldalorDocBase CreateChild(string name)
		{
			EldalorDocGroupRange groupRange = new EldalorDocGroupRange(this);
			groupRange.Name = name;
			Add(groupRange);
			return groupRange;
		}
		public IEnumerator GetEnumerator()
		{
			foreach (EldalorDocBase groupRangeOrAddress in Children)
			{
				yield return groupRangeOrAddress;
			}
		}
		/// <summary>
		/// The limit of 32 matches GetNextFreeAddress, which allows addresses 0 to 31.
		/// </summary>
		public bool IsFull()
		{
			bool full = false;
			if (Children.Count >= 32)
			{
				full = true;
			}
			return full;
		}
		/// <summary>
		/// Pasting is allowed while there is room, for a whole ranges container, or for a range
		/// that is empty or whose first child is itself a range.
		/// </summary>
		public override bool CanPaste(EldalorDocBase element)
		{
			return !IsFull() && (element is EldalorDocGroupRanges || (element is EldalorDocGroupRange && ((element as EldalorDocGroupRange).Children.Count == 0 || (element as EldalorDocGroupRange).Children[0] is EldalorDocGroupRange)));
		}
		/// <summary>
		/// Only EldalorDocGroupRange is accepted. Anything else returns false and is not added.
		/// </summary>
		public bool SortedInsert(IEldalorDocElementWithAddress range)
		{
			return range is EldalorDocGroupRange && EldalorDocGroupRanges.SortedInsert(this, range);
		}
		/// <summary>
		/// The index is ignored and placement is left to SortedInsert. An element without an
		/// address is dropped.
		/// </summary>
		public override void InsertAt(int index, EldalorDocBase eldalorDoc)
		{
			if (eldalorDoc is IEldalorDocElementWithAddress)
			{
				SortedInsert(eldalorDoc as IEldalorDocElementWithAddress);
			}
		}
		/// <summary>
		/// Bypasses the sorted InsertAt override. The static SortedInsert uses it to place an
		/// element at an exact index.
		/// </summary>
		public void InternalInsertAt(int index, EldalorDocBase eldalorDoc)
		{
			_InsertAt(index, eldalorDoc);
		}
		public static bool SortedInsert(IEldalorDocElementWithAddressContainer container, IEldalorDocElementWithAddress rangeOrAddress)
		{
			bool done = false;
			if (rangeOrAddress != null)
			{
				// An empty container or an address above the last child's address is appended at
				// the end.
				if (container.Children.Count == 0 || rangeOrAddress.Address > (container.Children[container.Children.Count - 1] as IEldalorDocElementWithAddress).Address)
				{
					container.Add(rangeOrAddress as EldalorDocBase);
					done = true;
				}
				else
				{
					int counter = 0;
					foreach (IEldalorDocElementWithAddress tempRangeOrAddress in container.Children)
					{
						// An address equal to an existing one breaks out of the loop with done
						// still false, so duplicates are rejected.
						if (rangeOrAddress.Address != tempRangeOrAddress.Address)
						{
							if (rangeOrAddress.Address < tempRangeOrAddress.Address)
							{
								container.InternalInsertAt(counter + 1, rangeOrAddress as EldalorDocBase);
								done = true;
								break;
							}
							counter++;
							continue;
						}
						break;
					}
				}
			}
			return done;
		}
		/// <summary>
		/// A linear search that returns the first range with the address, or null. The foreach
		/// casts each child to EldalorDocGroupRange.
		/// </summary>
		public EldalorDocGroupRange GetMainGroupByAddress(uint mainGroupAddress)
		{
			EldalorDocGroupRange mainGroup = null;
			foreach (EldalorDocGroupRange tempRange in this)
			{
				if (tempRange.Address == mainGroupAddress)
				{
					mainGroup = tempRange;
					break;
				}
			}
			return mainGroup;
		}
		/// <summary>
		/// A null main group stops the lookup, and null is returned.
		/// </summary>
		public EldalorDocGroupRange GetMiddleGroupByAddress(uint mainGroupAddress, uint middleGroupAddress)
		{
			EldalorDocGroupRange middleGroup = this.GetMainGroupByAddress(mainGroupAddress);
			if (middleGroup != null)
			{
				middleGroup = middleGroup.GetMiddleGroupByAddress(middleGroupAddress);
			}
			return middleGroup;
		}
		public EldalorDocGroupAddress GetGroupAddressByAddress(uint mainGroupAddress, uint middleGroupAddress, uint subGroupAddress)
		{
			EldalorDocGroupAddress subGroup = null;
			EldalorDocGroupRange middleGroup = this.GetMiddleGroupByAddress(mainGroupAddress, middleGroupAddress);
			if (middleGroup != null)
			{
				subGroup = middleGroup.GetGroupAddressByAddress(subGroupAddress);
			}
			return subGroup;
		}
		public uint GetNextFreeAddress(uint targetAddress)
		{
			return EldalorDocGroupRanges.GetNextFreeAddress(this, 31u, targetAddress);
		}
		/// <summary>
		/// uint.MaxValue means "no target" as input and "nothing free" as the result.
		/// </summary>
		internal static uint GetNextFreeAddress(IEldalorDocElementWithAddressContainer container, uint upperLimit, uint targetAddress)
		{
			uint freeAddress = uint.MaxValue;
			// A target above the limit is reset to 0, so the search starts from the bottom.
			if (targetAddress > upperLimit && targetAddress != uint.MaxValue)
			{
				targetAddress = 0u;
			}
			if (targetAddress == uint.MaxValue || targetAddress <= upperLimit)
			{
				// With 31 as the limit, a container holding 32 children is full, and uint.MaxValue
				// is returned.
				if (container.Children.Count <= upperLimit)
				{
					uint start = 0u;
					if (targetAddress != uint.MaxValue)
					{
						start = targetAddress;
					}
					uint nextFree = start;
					using (IEnumerator<EldalorDocBase> enumerator = container.Children.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							uint rangeOrAddress = (enumerator.Current as IEldalorDocElementWithAddress).Address;
							// Walks the children with addresses at or above start, in order, and
							// stops at the first gap. Example: for children 0, 1, 3 and target 0,
							// the values match 0 and 1, then 3 differs from 2, so 2 is free.
							if (rangeOrAddress >= start)
							{
								if (rangeOrAddress != nextFree)
								{
									freeAddress = nextFree;
									break;
								}
								nextFree += 1u;
							}
						}
					}
					// With no gap, the result is the value after the last run. For children 0, 1,
					// 3 and target 5, no child is 5 or more, so 5 is returned.
					if (freeAddress == uint.MaxValue)
					{
						freeAddress = nextFree;
					}
					if (freeAddress > upperLimit)
					{
						freeAddress = uint.MaxValue;
						if (targetAddress != uint.MaxValue)
						{
							// Past the limit, the search is retried once from 0. For children 30,
							// 31 and target 30, nextFree reaches 32, and the retry returns 0.
							freeAddress = EldalorDocGroupRanges.GetNextFreeAddress(container, upperLimit, uint.MaxValue);
						}
					}
				}
			}
			return freeAddress;
		}
	}
}
