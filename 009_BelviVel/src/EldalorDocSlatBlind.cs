/*
 * A slat blind control with a 0 to 100 range and no parent. Its value colour defaults to white.
 */
using System;
using System.Drawing;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocSlatBlind : EldalorDocControlWithMinMaxValue
    {
        static Color s_DefaultValueColor = System.Drawing.Color.White;

        public EldalorDocSlatBlind() : this(string.Empty)
        {
        }

        public EldalorDocSlatBlind(string name) : base(name, 0.0, 100.0, null, true)
        {
            ValueColor = EldalorDocControl.ToColorString(s_DefaultValueColor);
        }
        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }
    }

}
