/*
 * Describes a knob-style dimmer with a 0 to 100 range. Its step width is limited to the values 1
 * through 7.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocDimmerKnob : EldalorDocControlWithMinMaxValue
    {
        int m_StepWidth;
        public int StepWidth
        {
            get
            {
                return m_StepWidth;
            }

            set
            {
                // Values outside 1 to 7 are ignored and the old value stays. For example, setting
                // 9 after 3 leaves 3. Until the constructor runs, the field is 0.
                if (value >= 1 && value <= 7)
                {
                    m_StepWidth = value;
                }
            }
        }

        public EldalorDocDimmerKnob() : this(string.Empty,  null)
        {
        }

        /// <summary>
        /// Unlike EldalorDocDimmer, this constructor passes the given parent to the base and sets
        /// Force4uHeightForAllInGroup.
        /// </summary>
        public EldalorDocDimmerKnob(string name, EldalorDocBase parent) : base(name, 0.0, 100.0, parent, false)
        {
            StepWidth = 1;
            Force4uHeightForAllInGroup = true;
        }
        public override void CopySettings(EldalorDocControl sourceControl)
        {
            EldalorDocDimmerKnob source = sourceControl as EldalorDocDimmerKnob;
            if (source != null)
            {
                base.CopySettings(sourceControl);

                // Goes through the setter, so the source value is checked against 1 to 7 again.
                StepWidth = source.StepWidth;
            }
        }
        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }
    }

}
