/*
 * Holds only an image source string alongside the base name and parent. All other members throw
 * NotImplementedException, including the tree operations, Accept, GetPosition and Project. Callers
 * may read and write Source and the inherited members only.
 */
using System;
namespace BelviVel
{
	[Serializable]
	public class EldalorDocImageBlock : EldalorDocBase
	{
		public string Source
		{
			get;
			set;
		}
		/// <summary>
		/// Starts with an empty source, an empty name and no parent.
		/// </summary>
		public EldalorDocImageBlock() : this("", "", null)
		{
		}
		public EldalorDocImageBlock(string source, string name, EldalorDocBase parent) : base(name, parent)
		{
			Source = source;
		}
		public override void Add(EldalorDocBase eldalorDoc)
		{
			throw new NotImplementedException();
		}
		public override void InsertAt(int index, EldalorDocBase eldalorDoc)
		{
			throw new NotImplementedException();
		}
		public override void Remove(EldalorDocBase eldalorDoc)
		{
			throw new NotImplementedException();
		}
		public override void RemoveByGuid(Guid guid)
		{
			throw new NotImplementedException();
		}
		public override EldalorDocBase FindByGuid(Guid guid)
		{
			throw new NotImplementedException();
		}
		public override EldalorDocBase CreateChild(string name)
		{
			throw new NotImplementedException();
		}
		public override EldalorDocBase CreateChild(string ctrlXmlToken, string name)
		{
			throw new NotImplementedException();
		}
		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			throw new NotImplementedException();
		}
		public override EldalorDocBase FindByName(string name)
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Asking an image block for its position throws, unlike the header, which returns 0.
		/// </summary>
		public override int GetPosition()
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Reading Project throws, so code that resolves the project from any element must not
		/// reach an image block.
		/// </summary>
		public override EldalorDocProject Project
		{
			get
			{
				throw new NotImplementedException();
			}
		}
	}
}
