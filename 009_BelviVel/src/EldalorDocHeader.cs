/*
 * Stores a sheet header's settings as plain properties: whether a back button, date and time are
 * shown, the back button label and target sheet name, the fonts and font sizes, and the headline.
 * It cannot hold children. Its tree operations and Accept throw NotImplementedException, and its
 * position is always 0.
 */
using System;
namespace BelviVel
{
	[Serializable]
	public class EldalorDocHeader : EldalorDocBase
	{
		/// <summary>
		/// Unlike EldalorDocImageBlock, resolves the project through the parent and returns null
		/// without one.
		/// </summary>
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
		public bool IsBackButtonSelected
		{
			get;
			set;
		}
		public string BackButtonLabel
		{
			get;
			set;
		}
		public bool IsShowDateSelected
		{
			get;
			set;
		}
		public bool IsShowTimeSelected
		{
			get;
			set;
		}
		public string Font
		{
			get;
			set;
		}
		public int FontSize
		{
			get;
			set;
		}
		public int HeadLineFontSize
		{
			get;
			set;
		}
		public string SheetHeadline
		{
			get;
			set;
		}
		public string BackButtonSheetName
		{
			get;
			set;
		}
		/// <summary>
		/// Font, FontSize, HeadLineFontSize, SheetHeadline and BackButtonSheetName are left at
		/// their defaults, null or 0. The label comes from EldalorNavDocDefaultValues.
		/// </summary>
		public EldalorDocHeader(bool isBackButtonSelected, bool isShowDateSelected, bool isShowTimeSelected, EldalorDocSheetConfiguration parent) : base(string.Empty, parent)
		{
			IsBackButtonSelected = isBackButtonSelected;
			IsShowDateSelected = isShowDateSelected;
			IsShowTimeSelected = isShowTimeSelected;
			BackButtonLabel = EldalorNavDocDefaultValues.backButtonLabel;
		}
		/// <summary>
		/// By default the back button is shown and the date and time are hidden.
		/// </summary>
		public EldalorDocHeader(EldalorDocSheetConfiguration parent) : this(true, false, false, parent)
		{
		}
		/// <summary>
		/// All child operations throw, so code that adds to or searches generic elements must not
		/// reach a header.
		/// </summary>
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
		public override EldalorDocBase FindByName(string name)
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
		/// <summary>
		/// A visitor that walks into a header throws instead of visiting it.
		/// </summary>
		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Reports a fixed position of 0, whatever its place under the parent.
		/// </summary>
		public override int GetPosition()
		{
			return 0;
		}
	}
}
