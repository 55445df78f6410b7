/*
 * Defines a control whose min/max base is given the bounds 0 and 100 and no parent, and whose
 * value colour starts as the same static colour that GetDefaultValueColor returns, so the initial
 * and default colours agree.
 */
using System;
using System.Drawing;
namespace BelviVel
{
	[Serializable]
	public class EldalorDocBlindControl : EldalorDocControlWithMinMaxValue
	{
		private static Color s_DefaultValueColor = ColorTranslator.FromHtml("#0391BE");
		public EldalorDocBlindControl() : this("")
		{
		}
		public EldalorDocBlindControl(string name) : base(name, 0.0, 100.0, null, true)
		{
			ValueColor = ToColorString(EldalorDocBlindControl.s_DefaultValueColor);
		}
		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}
		public override Color GetDefaultValueColor()
		{
			return EldalorDocBlindControl.s_DefaultValueColor;
		}
	}
}
