/*
 * A node in a group address tree. A range directly under EldalorDocGroupRanges is a main group
 * holding ranges, and a range under another range is a middle group holding EldalorDocGroupAddress
 * entries. The level is worked out from the parent's type on every call, so CreateChild, CanPaste,
 * IsFull and GetNextFreeAddress behave differently depending on where the node sits. Insertions
 * are ordered by address through EldalorDocGroupRanges.SortedInsert, while InternalInsertAt
 * exposes the plain positional _InsertAt. GetNext and GetPrev find siblings by walking the
 * parent's children.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocGroupRange : EldalorDocContainer, IEnumerable, IEldalorDocElementWithAddress, IEldalorDocElementWithAddressContainer
	{
		public string Description { get; set; }
		public uint Address { get; set; }
		
		public bool IsMainGroup { 
			get { 
				return this.Parent is EldalorDocGroupRanges;
			}
		}
		public bool IsMiddleGroup {
			get {
				return this.Parent is EldalorDocGroupRange;
			}
		}

		#region "Init"
		public EldalorDocGroupRange(EldalorDocBase parent) : base("", parent) {
		}
		#endregion


		/// <summary>
		/// A range that is neither a main nor a middle group, such as one without a parent, creates
		/// nothing and returns null.
		/// </summary>
		public override EldalorDocBase CreateChild(string name)
		{
			EldalorDocBase child = null;

			if (IsMainGroup) {
				child = new EldalorDocGroupRange(this);
			} else if (IsMiddleGroup) {
				child = new EldalorDocGroupAddress(this);
			}

			if (child != null) {
				child.Name = name;
				Add(child);
			}
			
			return child;
		}
		
		/// <summary>
		/// Resolves the project through the parent chain; a detached range returns null.
		/// </summary>
		public override EldalorDocProject Project {
			get { 
				if (Parent != null) {
					return Parent.Project;
				}
				
				return null;
			}
		}
		
		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		#region IEnumerable Member

		public IEnumerator GetEnumerator()
		{
			foreach (EldalorDocBase groupRangeOrAddress in Children) {
				yield return groupRangeOrAddress;
			}
		}

		#endregion
		
		public bool SortedInsert(IEldalorDocElementWithAddress insertEldalorDocRangeOrAddress)
		{
			return EldalorDocGroupRanges.SortedInsert(this, insertEldalorDocRangeOrAddress);
		}

		/// <summary>
		/// The index is ignored because the element is placed by its address; an element without an
		/// address is not inserted.
		/// </summary>
		public override void InsertAt(int index, EldalorDocBase eldalorDoc)
		{
			if (eldalorDoc is IEldalorDocElementWithAddress) {
				EldalorDocGroupRanges.SortedInsert(this, eldalorDoc as IEldalorDocElementWithAddress);
			}
		}

		public void InternalInsertAt(int index, EldalorDocBase eldalorDoc)
		{
			_InsertAt(index, eldalorDoc);
		}

		/// <summary>
		/// On a main group this scans the middle groups; on a middle group the cast to
		/// EldalorDocGroupRange throws InvalidCastException for address children.
		/// </summary>
		public EldalorDocGroupRange GetMiddleGroupByAddress(uint middleGroupAddress)
		{
			EldalorDocGroupRange result = null;

			foreach (EldalorDocGroupRange groupAddress in this) {
				if (groupAddress.Address == middleGroupAddress) {
					result = groupAddress;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Works on a middle group; on a main group the cast to EldalorDocGroupAddress throws
		/// InvalidCastException for range children.
		/// </summary>
		public EldalorDocGroupAddress GetGroupAddressByAddress(uint groupAddress)
		{
			EldalorDocGroupAddress result = null;

			foreach (EldalorDocGroupAddress ga in this) {
				if (ga.Address == groupAddress) {
					result = ga;
					break;
				}
			}
			return result;
		}


		public EldalorDocGroupRange GetNext()
		{
			EldalorDocGroupRange result = null;

			if (Parent!= null && Parent is EldalorDocContainer) {
				bool reachedThis = false;
				EldalorDocContainer parent = Parent as EldalorDocContainer;
				
				// Each sibling is cast to EldalorDocGroupRange; the result is null for the last
				// sibling or a detached range.
				foreach (EldalorDocGroupRange child in parent.Children) {
					if (reachedThis) {
						result = child;
						break;
					}
					
					if (child == this) {
						reachedThis = true;
					}
				}
			}
			
			return result;
		}

		public EldalorDocGroupRange GetPrev()
		{
			EldalorDocGroupRange result = null;
			EldalorDocGroupRange lastChild = null;

			if (Parent != null && Parent is EldalorDocContainer) {
				EldalorDocContainer parent = Parent as EldalorDocContainer;
				
				// Keeps the previous sibling while scanning, so the first sibling gets null.
				foreach (EldalorDocGroupRange child in parent.Children) {
					if (child == this) {
						result = lastChild;
						break;
					}
					lastChild = child;
				}
			}
			return result;
		}

		public override bool CanPaste(EldalorDocBase element)
		{
			// Nothing can be pasted into a full range, whatever its type.
			bool notFull = !IsFull();
			bool acceptsMiddleGroup = IsMiddleGroup && element is EldalorDocGroupAddress;
			// A main group accepts a range only if that range is empty or its first child is an
			// address, so it can act as a middle group.
			bool acceptsMainGroup = IsMainGroup && element is EldalorDocGroupRange
				    && (((element as EldalorDocGroupRange).Children.Count == 0) || ((element as EldalorDocGroupRange).Children[0]) is EldalorDocGroupAddress);

			return notFull && (acceptsMiddleGroup || acceptsMainGroup);
		}

		public bool IsFull()
		{
			bool result = false;
			
			// A middle group holds up to 256 addresses and a main group up to 8 middle groups; a
			// detached range is never full.
			if (IsMiddleGroup && Children.Count >= 256) {
				result = true;
			} else if (IsMainGroup && Children.Count >= 8) {
				result = true;
			}

			return result;
		}

		public uint GetNextFreeAddress(uint targetAddress)
		{
			// Middle groups search addresses up to 255 and main groups up to 7; a detached range
			// also uses 255.
			uint addressLimit = 255u;
			
			if (IsMainGroup) {
				addressLimit = 7u;
			}
			
			return EldalorDocGroupRanges.GetNextFreeAddress(this, addressLimit, targetAddress);
		}
	}
}
