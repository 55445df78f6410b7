/*
 * A colour control that adds a default minimum and maximum, initialised to 0 and 255, and sets
 * Force4uHeightForAllInGroup. CopySettings copies both defaults from another colour control, and
 * Accept dispatches to the visitor's overload for this type.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocColourControl : EldalorDocControl, IEldalorDocControlWithDefaultMinMaxValue
    {
        public double DefaultMinValue { get; set; }
        public double DefaultMaxValue { get; set; }

        #region"Prepare"

        public EldalorDocColourControl() : this(string.Empty, null) { }

        public EldalorDocColourControl(string name, EldalorDocBase parent) : base(name, parent)
        {
            Force4uHeightForAllInGroup = true;
            DefaultMinValue = 0;
            DefaultMaxValue = 255;
        }
        #endregion

        public override void CopySettings(EldalorDocControl sourceControl)
        {
            EldalorDocColourControl cc = (sourceControl as EldalorDocColourControl);
            // Sources of another type are ignored, so the base settings are not copied either.
            if (cc != null) {
                base.CopySettings(sourceControl);
                DefaultMinValue = cc.DefaultMinValue;
                DefaultMaxValue = cc.DefaultMaxValue;
            }
        }

        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
