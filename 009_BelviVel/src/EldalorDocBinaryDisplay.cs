/*
 * A binary display that uses the display-state names "on" and "off" unless a caller passes others.
 * It inherits labels, colors and symbols from the binary control and dispatches to the visitor's
 * overload for this type.
 */
using System;


namespace BelviVel
{
	[Serializable]
	public class EldalorDocBinaryDisplay : EldalorDocBinaryControl
	{
		private static readonly string s_CtrlDisplayStateOn = "on";
		private static readonly string s_CtrlDisplayStateOff = "off";

		#region "Prepare"
		public EldalorDocBinaryDisplay() : this(string.Empty, null) { }

		public EldalorDocBinaryDisplay(string name, EldalorDocBase parent) : this(name, s_CtrlDisplayStateOn, s_CtrlDisplayStateOff, parent) { }

		public EldalorDocBinaryDisplay(string name, string ctrlDisplayStateNameOn, string ctrlDisplayStateNameOff, EldalorDocBase parent) : base(name, ctrlDisplayStateNameOn, ctrlDisplayStateNameOff, parent) { }
		#endregion


		public override R Accept<R>(EldalorDocVisitor<R> visitor) {
			return visitor.Visit(this);
		}
	}
}
