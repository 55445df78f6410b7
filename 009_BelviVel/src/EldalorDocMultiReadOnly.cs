/*
 * A read-only value control with a range of 7 to 40 and its own default value color. It stores
 * that color in the value block as a hex string and also reports it through GetDefaultValueColor.
 */
using System;
using System.Drawing;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocMultiReadOnly : EldalorDocControlWithMinMaxValue
    {
        private static System.Drawing.Color s_DefaultValueColor = System.Drawing.ColorTranslator.FromHtml("#CA5826");

        public EldalorDocMultiReadOnly() : this("") { }

        public EldalorDocMultiReadOnly(string name)
            : base(name, 7, 40, null, true)
        {
            ValueColor = EldalorDocControl.ToColorString(s_DefaultValueColor);
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }

        public override Color GetDefaultValueColor()
        {
            return s_DefaultValueColor;
        }
    }
}
