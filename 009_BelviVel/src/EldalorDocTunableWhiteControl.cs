/*
 * A tunable white control that passes 1000, 10000 and false to the min/max base and also keeps
 * separate default min and max values starting at 0 and 255. It sets Force4uHeightForAllInGroup,
 * copies both defaults in CopySettings, and dispatches to the visitor's overload for this type.
 */
using System;

namespace BelviVel
{
	[Serializable]
	public class EldalorDocTunableWhiteControl : EldalorDocControlWithMinMaxValue, IEldalorDocControlWithDefaultMinMaxValue
	{
		public double DefaultMinValue { get; set; }
		public double DefaultMaxValue { get; set; }

		#region"Prepare"

		public EldalorDocTunableWhiteControl() : this(string.Empty, null) { }

		public EldalorDocTunableWhiteControl(string name, EldalorDocBase parent) : base(name, 1000, 10000, parent, false)
		{ 
			Force4uHeightForAllInGroup = true;
			DefaultMinValue = 0;
			DefaultMaxValue = 255;
		}
		#endregion

		public override void CopySettings(EldalorDocControl sourceControl)
		{
			EldalorDocTunableWhiteControl source = (sourceControl as EldalorDocTunableWhiteControl);
			// Sources of another type are ignored, base settings included.
			if (source != null) {
				base.CopySettings(sourceControl);
				DefaultMinValue = source.DefaultMinValue;
				DefaultMaxValue = source.DefaultMaxValue;
			}
		}

		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
