/*
 * Describes a quick link control with an image block created by the base helper, plus symbol, area
 * and function strings. The four-argument constructor puts its value into Function or the image
 * source, depending on the type.
 */
namespace BelviVel
{
	[System.Serializable]
	public class EldalorDocQuickLink : EldalorDocControlBase
	{
		private EldalorDocImageBlock m_ImageBlock;
		public EldalorDocImageBlock ImageBlock
		{
			get
			{
				return m_ImageBlock;
			}
			set
			{
				m_ImageBlock = value;
			}
		}
		public string Symbol
		{
			get;
			set;
		}
		public string Area
		{
			get;
			set;
		}
		public string Function
		{
			get;
			set;
		}
		public EldalorDocQuickLink() : this(string.Empty, null)
		{
		}
		public EldalorDocQuickLink(string name, EldalorDocBase parent) : base(name, parent)
		{
			// The base helper fills m_ImageBlock through an out parameter, so ImageBlock is set
			// before the other constructors run.
			CreateSymbolElementWithImageBlockInCommonState(out m_ImageBlock);
		}
		/// <summary>
		/// "Function" stores the value as Function and "Sheet" as the image source. For any other
		/// type the value is dropped.
		/// </summary>
		public EldalorDocQuickLink(string type, string name, string iconOrFunctionValue, string area) : this(name, null)
		{
			Type = type;
			Area = area;
			switch (type)
			{
			case "Function":
				Function = iconOrFunctionValue;
				break;
			case "Sheet":
				ImageBlock.Source = iconOrFunctionValue;
				break;
			}
		}
		public EldalorDocQuickLink(string type, string name, string area) : this(name, null)
		{
			Type = type;
			Area = area;
		}
		public override EldalorDocProject Project
		{
			get
			{
				if (Parent != null)
				{
					return Parent.Project;
				}
				return null;
			}
		}
		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
