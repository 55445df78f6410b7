/*
 * Models a room temperature mode display with four fixed states: comfort, standby, night and
 * antifreeze. Each state has a value text block holding a label and a colour string. The
 * constructor first creates the display elements for every state and then writes a default label
 * and a white colour into each. The label and colour accessors all find a state's "value" element
 * by state name. They act only when that element exists and its display block is an
 * EldalorDocTextBlock. CopySettings copies these per-state labels and colours from another control
 * of the same class.
 */
using System;
using System.Drawing;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocControlModeSwitchOver : EldalorDocControl
    {
        public const string s_CtrlDisplayStateComfort = "comfort";
        public const string s_CtrlDisplayStateStandby = "standby";
        public const string s_CtrlDisplayStateNight = "night";
        public const string s_CtrlDisplayStateAntifreeze = "antifreeze";

        /// <summary>
        /// Stored as the string "false" or whatever text is assigned; it is not parsed to a bool
        /// here.
        /// </summary>
        public string UseKnxStandard { get; set; }
        public string EvaluationType { get; set; }
        static Color s_DefaultValueColor = System.Drawing.Color.White;

        public EldalorDocControlModeSwitchOver() : this("")
        {
        }

        /// <summary>
        /// The control is created with no parent. The element-creation calls must come before the
        /// _SetValueLabelAndColor calls, since those only change an element they can look up by
        /// state name. The out values are discarded because later code finds the elements through
        /// GetElementOfState.
        /// </summary>
        public EldalorDocControlModeSwitchOver(string name) : base(name, null)
        {
            UseKnxStandard = "false";
            // Defaults to the s_TypeEberle constant defined on EldalorDocControlMode.
            EvaluationType = EldalorDocControlMode.s_TypeEberle;

            EldalorDocTextBlock dummyText;
            EldalorDocImageBlock dummy;
            CreateCtrlDisplayState_ValueIconElements(s_CtrlDisplayStateComfort, out dummyText, out dummy);
            CreateCtrlDisplayState_ValueIconElements(s_CtrlDisplayStateStandby, out dummyText, out dummy);
            CreateCtrlDisplayState_ValueIconElements(s_CtrlDisplayStateNight, out dummyText, out dummy);
            CreateCtrlDisplayState_ValueIconElements(s_CtrlDisplayStateAntifreeze, out dummyText, out dummy);

            _SetValueLabelAndColor(s_CtrlDisplayStateComfort, EldalorNavDocDefaultValues.controlModeComfort, EldalorDocControl.ToColorString(s_DefaultValueColor));
            _SetValueLabelAndColor(s_CtrlDisplayStateStandby, EldalorNavDocDefaultValues.controlModeStandby, EldalorDocControl.ToColorString(s_DefaultValueColor));
            _SetValueLabelAndColor(s_CtrlDisplayStateNight, EldalorNavDocDefaultValues.controlModeNight, EldalorDocControl.ToColorString(s_DefaultValueColor));
            _SetValueLabelAndColor(s_CtrlDisplayStateAntifreeze, EldalorNavDocDefaultValues.controlModeAntifreeze, EldalorDocControl.ToColorString(s_DefaultValueColor));
        }

        /// <summary>
        /// A source of any other class is ignored completely, including the base settings. The base
        /// copy runs first, and then the four labels and colours are read from the source state by
        /// state.
        /// </summary>
        public override void CopySettings(EldalorDocControl sourceControl)
        {
            EldalorDocControlModeSwitchOver source = sourceControl as EldalorDocControlModeSwitchOver;
            if (source != null)
            {
                base.CopySettings(sourceControl);

                UseKnxStandard = source.UseKnxStandard;
                EvaluationType = source.EvaluationType;

                _SetValueLabelAndColor(s_CtrlDisplayStateComfort, source.GetValueLabel(s_CtrlDisplayStateComfort), source.GetValueColor(s_CtrlDisplayStateComfort));
                _SetValueLabelAndColor(s_CtrlDisplayStateStandby, source.GetValueLabel(s_CtrlDisplayStateStandby), source.GetValueColor(s_CtrlDisplayStateStandby));
                _SetValueLabelAndColor(s_CtrlDisplayStateNight, source.GetValueLabel(s_CtrlDisplayStateNight), source.GetValueColor(s_CtrlDisplayStateNight));
                _SetValueLabelAndColor(s_CtrlDisplayStateAntifreeze, source.GetValueLabel(s_CtrlDisplayStateAntifreeze), source.GetValueColor(s_CtrlDisplayStateAntifreeze));
            }
        }

        /// <summary>
        /// Sets text and colour together; it does nothing if the state has no value element or its
        /// block is not a text block.
        /// </summary>
        void _SetValueLabelAndColor(string stateName, string text, string color)
        {
            EldalorDocCtrlDisplayElement valueElement = this.GetElementOfState(stateName, EldalorDocControlBase.s_CtrlDisplayElementValue);
            if (valueElement != null)
            {
                EldalorDocTextBlock tb = valueElement.DisplayBlock as EldalorDocTextBlock;
                if (tb != null)
                {
                    tb.Text = text;
                    tb.Color = color;
                }
            }
        }
        public void SetValueLabel(string stateName, string label)
        {
            EldalorDocCtrlDisplayElement valueElement = this.GetElementOfState(stateName, EldalorDocControlBase.s_CtrlDisplayElementValue);
            if (valueElement != null)
            {
                EldalorDocTextBlock tb = valueElement.DisplayBlock as EldalorDocTextBlock;
                if (tb != null)
                {
                    tb.Text = label;
                }
            }
        }
        /// <summary>
        /// Returns an empty string when the state or its text block cannot be found.
        /// </summary>
        public string GetValueLabel(string stateName)
        {
            string result = string.Empty;
            EldalorDocCtrlDisplayElement valueElement = this.GetElementOfState(stateName, EldalorDocControlBase.s_CtrlDisplayElementValue);
            if (valueElement != null)
            {
                EldalorDocTextBlock tb = valueElement.DisplayBlock as EldalorDocTextBlock;
                if (tb != null)
                {
                    result = tb.Text;
                }
            }
            return result;
        }

        public void SetValueColor(string stateName, string color)
        {
            EldalorDocCtrlDisplayElement valueElement = this.GetElementOfState(stateName, EldalorDocControlBase.s_CtrlDisplayElementValue);
            if (valueElement != null)
            {
                EldalorDocTextBlock tb = valueElement.DisplayBlock as EldalorDocTextBlock;
                if (tb != null)
                {
                    tb.Color = color;
                }
            }
        }
        /// <summary>
        /// Falls back to "#FFFFFF", the same default colour EldalorDocTextBlock uses, when no text
        /// block is found for the state.
        /// </summary>
        public string GetValueColor(string stateName)
        {
            string result = "#FFFFFF";
            EldalorDocCtrlDisplayElement valueElement = this.GetElementOfState(stateName, EldalorDocControlBase.s_CtrlDisplayElementValue);
            if (valueElement != null)
            {
                EldalorDocTextBlock tb = valueElement.DisplayBlock as EldalorDocTextBlock;
                if (tb != null)
                {
                    result = tb.Color;
                }
            }
            return result;
        }

        /// <summary>
        /// Double dispatch: calls the visitor overload for this exact class.
        /// </summary>
        public override R Accept<R>(EldalorDocVisitor<R> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
