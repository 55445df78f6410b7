/*
 * Extends a control with a numeric minimum and maximum. It can also add a value text block in the
 * common display state, whose color backs ValueColor.
 */
using System;
using System.Drawing;
using log4net;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocControlWithMinMaxValue : EldalorDocControl, IEldalorDocControlWithMinMaxValue
    {
        #region properties

        public string ValueColor
        {
            // Reads and writes through m_ValueTextBlock, which stays null when the control was
            // built with withValueElement set to false.
            get { return m_ValueTextBlock.Color; }
            set { m_ValueTextBlock.Color = value; }
        }

        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        protected EldalorDocTextBlock m_ValueTextBlock;

        #endregion

        public EldalorDocControlWithMinMaxValue() : this("", 0, 100, null, true) { }

        public EldalorDocControlWithMinMaxValue(string name, double minvalue, double maxValue, EldalorDocBase parent, bool withValueElement)
            : base(name, parent)
        {
            MinValue = minvalue;
            MaxValue = maxValue;

            if (withValueElement)
            {
                // The common state already exists here, because the EldalorDocControl constructor
                // creates it before this body runs.
                CreateValueElementWithTextBlockInCommonState(ref m_ValueTextBlock);
            }
        }

        public override void CopySettings(EldalorDocControl sourceControl)
        {
            EldalorDocControlWithMinMaxValue minMaxSource = sourceControl as EldalorDocControlWithMinMaxValue;
            // A source of any other type is ignored completely, so not even the base settings are
            // copied.
            if (null != minMaxSource)
            {
                base.CopySettings(sourceControl);
                if (null != m_ValueTextBlock && null != minMaxSource.m_ValueTextBlock)
                {
                    this.ValueColor = minMaxSource.ValueColor;
                }

                this.MinValue = minMaxSource.MinValue;
                this.MaxValue = minMaxSource.MaxValue;
            }
        }
    }
}
