/*
 * Defines a weather value shown as a binary display. Both states use white and share one icon. A
 * new instance also creates an "undefined" display state holding a text block. Config fills the
 * labels, icon and connection name, and the undefined text.
 */
using System;
using System.Drawing;
namespace BelviVel
{
	[Serializable]
	public class EldalorDocWeatherBinaryValue : EldalorDocBinaryDisplay, IEldalorDocWeatherValue
	{
		public string ValueType
		{
			get;
			set;
		}
		public EldalorDocTextBlock UndefinedValueTextBlock
		{
			get;
			set;
		}
		/// <summary>
		/// Reads state zero's symbol and writes the same icon to both states.
		/// </summary>
		public string Icon
		{
			get
			{
				return SymbolZero;
			}
			set
			{
				SymbolZero = value;
				SymbolOne = value;
			}
		}
		public EldalorDocWeatherBinaryValue() : this("", null)
		{
		}
		public EldalorDocWeatherBinaryValue(string name, EldalorDocBase parent) : base(name, parent)
		{
			ColorZero = EldalorDocControl.ToColorString(Color.White);
			ColorOne = EldalorDocControl.ToColorString(Color.White);
			CreateDisplayStateUndefined();
		}
		/// <summary>
		/// Builds the undefined state and its value element, then stores the new text block. If
		/// CreateChild returns no display state, UndefinedValueTextBlock stays null.
		/// </summary>
		private void CreateDisplayStateUndefined()
		{
			EldalorDocCtrlDisplayState state = CtrlDisplayStates.CreateChild(EldalorDocControlBase.s_CtrlDisplayStateUndefined) as EldalorDocCtrlDisplayState;
			if (state != null)
			{
				EldalorDocCtrlDisplayElement displayElement = state.CreateChild(EldalorDocControlBase.s_CtrlDisplayElementValue) as EldalorDocCtrlDisplayElement;
				UndefinedValueTextBlock = (displayElement.CreateChild("", typeof(EldalorDocTextBlock).Name) as EldalorDocTextBlock);
			}
		}
		public void Config(string valueType, string name, string defaultLabel, string unit0, string unit1, string undefinedLabel, string decimalPlaces, string icon, string symCon)
		{
			ValueType = valueType;
			// Name is taken from defaultLabel, not from the name argument.
			Name = defaultLabel;
			LabelZero = unit0;
			LabelOne = unit1;
			SymbolZero = icon;
			SymbolOne = icon;
			ConnectionName = symCon;
			// The block may be null when the undefined state was not created, so its text is set
			// only if it exists.
			if (UndefinedValueTextBlock != null)
			{
				UndefinedValueTextBlock.Text = undefinedLabel;
			}
		}
		/// <summary>
		/// Always reports that the value is not a placeholder.
		/// </summary>
		public bool IsPlaceHolder()
		{
			return false;
		}
	}
}
