/*
 * Models a two-state control whose "one" and "zero" values each have a label, a color and a
 * symbol. The constructor creates a text block and an image block under each of the two named
 * display states. The six public properties then read and write those blocks, so the values live
 * in the display-state tree and not in fields of their own. Labels start from the default on/off
 * texts.
 */
using System;
using System.Drawing;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocBinaryControl : EldalorDocControl
	{
		#region"Accessor"

		public string LabelOne {
			get { return m_OneValueTextBlock.Text; }
			set { m_OneValueTextBlock.Text = value; }
		}
		public string ColorOne {
			get { return m_OneValueTextBlock.Color; }
			set { m_OneValueTextBlock.Color = value; }
		}
		public string SymbolOne {
			get { return m_OneValueImageBlock.Source; }
			set { m_OneValueImageBlock.Source = value; }
		}

	  public string LabelZero {
			get { return m_ZeroValueTextBlock.Text; }
			set { m_ZeroValueTextBlock.Text = value; }
		}
		public string ColorZero {
			get { return m_ZeroValueTextBlock.Color; }
			set { m_ZeroValueTextBlock.Color = value; }
		}
		public string SymbolZero {
			get { return m_ZeroValueImageBlock.Source; }
			set { m_ZeroValueImageBlock.Source = value; }
		}
		/// <summary>
		/// Assigned only by the constructor through CreateCtrlDisplayState_ValueIconElements; the
		/// accessors use them without a null check.
		/// </summary>
		private EldalorDocTextBlock m_OneValueTextBlock;
		private EldalorDocImageBlock m_OneValueImageBlock;
		private EldalorDocTextBlock m_ZeroValueTextBlock;
		private EldalorDocImageBlock m_ZeroValueImageBlock;
		#endregion

		#region "Prepare"
		/// <summary>
		/// The parameterless form passes empty names for both display states and no parent.
		/// </summary>
		public EldalorDocBinaryControl() : this("", "", "", null) { }

		public EldalorDocBinaryControl(string name, string ctrlDisplayStateNameOn, string ctrlDisplayStateNameOff, EldalorDocBase parent) : base(name, parent)
		{
			// The on-state name feeds the "one" blocks and the off-state name the "zero" blocks;
			// the label defaults below must come after this, because the label setters write into
			// these blocks.
			CreateCtrlDisplayState_ValueIconElements(ctrlDisplayStateNameOn, out m_OneValueTextBlock, out m_OneValueImageBlock);
			CreateCtrlDisplayState_ValueIconElements(ctrlDisplayStateNameOff, out m_ZeroValueTextBlock, out m_ZeroValueImageBlock);

			LabelOne = EldalorNavDocDefaultValues.switchOn;
			LabelZero = EldalorNavDocDefaultValues.switchOff;
		}
		#endregion

		public override void CopySettings(EldalorDocControl sourceControl)
		{
			// A source that is not a binary control is ignored completely, including the base
			// settings.
			EldalorDocBinaryControl bc = (sourceControl as EldalorDocBinaryControl);
			if (bc != null) {
				base.CopySettings(sourceControl);
				LabelOne = bc.LabelOne;
				ColorOne = bc.ColorOne;
				SymbolOne = bc.SymbolOne;

				LabelZero = bc.LabelZero;
				ColorZero = bc.ColorZero;
				SymbolZero = bc.SymbolZero;
			}
		}
	}
}
