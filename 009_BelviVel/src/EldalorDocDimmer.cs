/*
 * Describes a dimmer control with a 0 to 100 value range and no parent. It has a step width that
 * defaults to 1 and a value colour taken from a fixed hex colour.
 */
using System;
using System.Drawing;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocDimmer : EldalorDocControlWithMinMaxValue
    {
        static Color s_DefaultValueColor = ColorTranslator.FromHtml("#F8C907");
        public int StepWidth { get; set; }

        public EldalorDocDimmer() : this("")
        {
        }

        /// <summary>
        /// The value colour and GetDefaultValueColor both come from the same static colour, so they
        /// agree until ValueColor is changed.
        /// </summary>
        public EldalorDocDimmer(string name) : base(name, 0.0, 100.0, null, true)
        {
            StepWidth = 1;
            ValueColor = EldalorDocControl.ToColorString(s_DefaultValueColor);
        }

        /// <summary>
        /// Only copies from another EldalorDocDimmer. StepWidth is copied with no range check,
        /// unlike the knob variant.
        /// </summary>
        public override void CopySettings(EldalorDocControl sourceControl)
        {
            EldalorDocDimmer source = sourceControl as EldalorDocDimmer;
                if (source != null)
                {
                base.CopySettings(sourceControl);
                StepWidth = source.StepWidth;
                }
            }
        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }

        public override System.Drawing.Color GetDefaultValueColor()
        {
            return s_DefaultValueColor;
        }
    }
}
