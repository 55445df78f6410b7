/*
 * Builds an analog display control on top of the min/max-value control, adding a symbol image, a
 * unit text and a count of decimal places. The constructor passes 0 and 100 to the base, clears
 * the unit, sets the default value color and then creates the symbol element under the common
 * display state. The Symbol property reads and writes that element's image source directly, so it
 * relies on CommonSymbolBlock having been created.
 */
using System;
using System.Drawing;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocAnalogDisplayControl : EldalorDocControlWithMinMaxValue
	{
		private static Color s_DefaultValueColor = ColorTranslator.FromHtml("#ffffff");

		#region"Accessor"
		/// <summary>
		/// Forwards to CommonSymbolBlock, which is set only when CreateSymbolDisplayElement found
		/// the common display state.
		/// </summary>
		public string Symbol {
			get { return CommonSymbolBlock.Source; }
			set { CommonSymbolBlock.Source = value; }
		}
		internal EldalorDocCtrlDisplayElement SymbolCtrlDisplayElement { get; set; }

		public EldalorDocImageBlock CommonSymbolBlock { get; set; }

		public string Unit { get; set; }

		public uint DecimalPlaces { get; set; }
		#endregion

		#region "Init"

		public EldalorDocAnalogDisplayControl() : this(""){}

		public EldalorDocAnalogDisplayControl(string name) : base(name, 0, 100, null, true) 
		{
			Unit = string.Empty;
			ValueColor = ToColorString(s_DefaultValueColor);
			// Runs after the base constructor has finished, so the display-state lookup searches
			// whatever states the base set up.
			CreateSymbolDisplayElement();
		}
		#endregion

		public override void CopySettings(EldalorDocControl sourceControl)
		{
			// Copies only from another analog display; a source of any other type, or null, leaves
			// this control unchanged, base settings included.
			EldalorDocAnalogDisplayControl source = (sourceControl as EldalorDocAnalogDisplayControl);
			if (source != null) {
				base.CopySettings(sourceControl);
				Symbol = source.Symbol;
				Unit = source.Unit;
				DecimalPlaces = source.DecimalPlaces;
			}
		}

		/// <summary>
		/// Adds a symbol element to the common state and an unnamed image block inside that
		/// element; if the state is missing, both properties stay null.
		/// </summary>
		private void CreateSymbolDisplayElement()
		{
			EldalorDocCtrlDisplayState state = CtrlDisplayStates.FindByName(s_CtrlDisplayStateCommon) as EldalorDocCtrlDisplayState;
			if (state != null) {
				SymbolCtrlDisplayElement = (state.CreateChild(s_CtrlDisplayElementSymbol) as EldalorDocCtrlDisplayElement);
				CommonSymbolBlock = (SymbolCtrlDisplayElement.CreateChild("", typeof(EldalorDocImageBlock).Name) as EldalorDocImageBlock);
			}
		}

		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override Color GetDefaultValueColor() {
			return s_DefaultValueColor;
		}
	}
}
