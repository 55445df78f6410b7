/*
 * Adds the data shared by all controls: a font name, a label font size, a type string and a tree
 * of display states. Display states are looked up by name, and each state holds named display
 * elements such as Value, Label or Symbol. Each element holds one text block or image block. The
 * protected helpers build these branches for derived controls and hand back the created blocks.
 * The controls keep those blocks as fields to back properties such as colors and icons.
 */
using System;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocControlBase : EldalorDocContainer, IHasFont
    {
        #region public setup

        public static readonly string s_CtrlDisplayStateUndefined = "undefined";
        public static readonly string s_CtrlDisplayStateCommon = "common";
        public static readonly string s_CtrlDisplayElementValue = "Value";
        public static readonly string s_CtrlDisplayElementLabel = "Label";
        public static readonly string s_CtrlDisplayElementSymbol = "Symbol";

        #endregion

        public string Font { get; set; }

        public int LabelFontSize { get; set; }

        public EldalorDocCtrlDisplayStates CtrlDisplayStates { get; set; }

        public string Type { get; set; }

        public EldalorDocControlBase(string name, EldalorDocBase parent)
            : base(name, parent)
        {
            // Default label font size; EldalorDocControl sets value text to 16.
            LabelFontSize = 19;
            // The display-state container is parented to this control, so Project lookups from
            // inside it reach this control's ancestors.
            CtrlDisplayStates = new EldalorDocCtrlDisplayStates();
            CtrlDisplayStates.Parent = this;
        }

        /// <summary>
        /// Looks up the state by name, then the element by name within it. The result is null when
        /// the state is missing, or when the element is missing or is not an
        /// EldalorDocCtrlDisplayElement.
        /// </summary>
        public EldalorDocCtrlDisplayElement GetElementOfState(string stateName, string elementName)
        {
            EldalorDocCtrlDisplayElement eldalorCtrlDisplayElement = null;

            var state = CtrlDisplayStates.FindByName(stateName) as EldalorDocCtrlDisplayState;
            if(state != null)
            {
                eldalorCtrlDisplayElement = state.FindByName(elementName) as EldalorDocCtrlDisplayElement;
            }
            return eldalorCtrlDisplayElement;
        }

        protected EldalorDocCtrlDisplayState CreateCtrlDisplayState_ValueIconElements(string name,
            out EldalorDocTextBlock valueBlock, out EldalorDocImageBlock symbolBlock)
        {
            var displaystate = CtrlDisplayStates.CreateChild(name) as EldalorDocCtrlDisplayState;

            var valueElement = displaystate.CreateChild(s_CtrlDisplayElementValue) as EldalorDocCtrlDisplayElement;
            valueBlock = valueElement.CreateChild("", typeof(EldalorDocTextBlock).Name) as EldalorDocTextBlock;

            var symbolElement = displaystate.CreateChild(s_CtrlDisplayElementSymbol) as EldalorDocCtrlDisplayElement;
            symbolBlock = symbolElement.CreateChild("", typeof(EldalorDocImageBlock).Name) as EldalorDocImageBlock;

            return displaystate;
        }

        /// <summary>
        /// Adds a Value element to the existing common state. The parameter is ref rather than out
        /// because nothing is assigned when no common state exists, which leaves the caller's field
        /// as it was.
        /// </summary>
        protected void CreateValueElementWithTextBlockInCommonState(ref EldalorDocTextBlock valueTextBlock)
        {
            var commonDisplaystate = CtrlDisplayStates.FindByName(EldalorDocControlBase.s_CtrlDisplayStateCommon) as EldalorDocCtrlDisplayState;

            if(commonDisplaystate != null)
            {
                var valueElement = commonDisplaystate.CreateChild(s_CtrlDisplayElementValue) as EldalorDocCtrlDisplayElement;
                valueTextBlock = valueElement.CreateChild("", typeof(EldalorDocTextBlock).Name) as EldalorDocTextBlock;
            }
        }

        protected void CreateSymbolElementWithImageBlockInCommonState(out EldalorDocImageBlock symbolBlock)
        {
            // Unlike the value helper above, this creates the common state through CreateChild
            // instead of looking it up by name.
            var displaystate = CtrlDisplayStates.CreateChild(s_CtrlDisplayStateCommon) as EldalorDocCtrlDisplayState;
            var symbolElement = displaystate.CreateChild(s_CtrlDisplayElementSymbol) as EldalorDocCtrlDisplayElement;
            symbolBlock = symbolElement.CreateChild("", typeof(EldalorDocImageBlock).Name) as EldalorDocImageBlock;
        }
    }
}
