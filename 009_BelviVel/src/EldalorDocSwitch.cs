/*
 * A binary control for switches with "on" and "off" display states, a switch type string, and a
 * default value color applied to both value colors. The static constructor fills s_Types with the
 * four type names, but SwitchType accepts any string and starts as "switch". CopySettings copies
 * the binary settings first and then the type.
 */
using System.Drawing;
using System;
using System.Collections.Generic;


namespace BelviVel
{
	[Serializable]
	public class EldalorDocSwitch : EldalorDocBinaryControl
	{
		private static readonly string s_CtrlDisplayStateOn = "on";
		private static readonly string s_CtrlDisplayStateOff = "off";

		/// <summary>
		/// Public and writable; it holds the four names below once the static constructor has run.
		/// </summary>
		public static readonly HashSet<string> s_Types = new HashSet<string>();
		public static readonly string s_TypeSwitch = "switch";
		public static readonly string s_TypeToggle = "toggle";
		public static readonly string s_TypeOn = "on";
		public static readonly string s_TypeOff = "off";

		private string m_SwitchType;

		static EldalorDocSwitch()
		{
			s_Types.Add(s_TypeSwitch);
			s_Types.Add(s_TypeToggle);
			s_Types.Add(s_TypeOn);
			s_Types.Add(s_TypeOff);
		}

		#region "Accessor"
		private static Color s_DefaultValueColor = ColorTranslator.FromHtml("#F8C907");

		public string SwitchType
		{
			get { return m_SwitchType; }
			set { m_SwitchType = value; }
		}
		#endregion

		#region"Prepare"
		public EldalorDocSwitch() : this("", null) { }

		public EldalorDocSwitch(string name, EldalorDocBase parent) : base(name, s_CtrlDisplayStateOn, s_CtrlDisplayStateOff, parent)
		{
			SwitchType = s_TypeSwitch;

			// Both states start with the same color; ColorOne and ColorZero write into the text
			// blocks the base constructor created.
			ColorOne = ToColorString(s_DefaultValueColor);
			ColorZero = ToColorString(s_DefaultValueColor);

			// Repeats the label defaults the base constructor has already set.
			LabelOne = EldalorNavDocDefaultValues.switchOn;
			LabelZero = EldalorNavDocDefaultValues.switchOff;
		}
		#endregion

		#region CopySettings
		public override void CopySettings(EldalorDocControl sourceControl)
		{
			// A source that is not a switch is ignored, base settings included.
			EldalorDocSwitch source = (sourceControl as EldalorDocSwitch);
			if (source != null) {
				base.CopySettings(sourceControl);
				SwitchType = source.SwitchType;
			}
		}
		#endregion

		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}

		public override Color GetDefaultValueColor() {
			return s_DefaultValueColor;
		}
	}
}
