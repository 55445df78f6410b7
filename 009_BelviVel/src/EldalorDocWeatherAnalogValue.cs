/*
 * A weather value display built on the read-only value control. After the base constructor runs,
 * it resets the range to 0 to 100 and the value color to white. It then adds a Symbol element to
 * the common state and an undefined state with its own Value text block. Config fills in the type,
 * label, default decimal places, unit, connection name, icon and undefined text in one call.
 */
using System;
using System.Drawing;

namespace BelviVel
{
    [Serializable]
    public class EldalorDocWeatherAnalogValue : EldalorDocMultiReadOnly, IEldalorDocWeatherValue
    {
        #region IEldalorDocWeatherValue
        public string ValueType { get; set; }
        public string DefaultDecimalPlaces { get; set; }
        public string DefaultUnit { get; set; }
        public string Icon 
        { 
            // Reads and writes the common symbol block directly, so it throws when that block was
            // not created; Config checks for null instead.
            get 
            {
                return CommonSymbolBlock.Source;
            }
            set
            {
                CommonSymbolBlock.Source = value;
            }
        }

        public EldalorDocImageBlock CommonSymbolBlock { get; set; }
        public EldalorDocTextBlock UndefinedValueTextBlock { get; set; }
        #endregion

        public EldalorDocWeatherAnalogValue() : this("") { }

        public EldalorDocWeatherAnalogValue(string name)
            : base(name)
        {
            MinValue = 0;
            MaxValue = 100;
            ValueColor = EldalorDocControl.ToColorString(System.Drawing.Color.White);
            ValueType = "";
            DefaultDecimalPlaces = "0";
            DefaultUnit = "";

            CreateSymbolDisplayElement();
            CreateDisplayStateUndefined();
        }

        private void CreateSymbolDisplayElement()
        {
            // The common state comes from EldalorDocControl's constructor, so it is found here;
            // the null check guards the as cast.
            var commonDisplaystate = CtrlDisplayStates.FindByName(EldalorDocControlBase.s_CtrlDisplayStateCommon) as EldalorDocCtrlDisplayState;

            if(commonDisplaystate != null)
            {
                var symbolElement = commonDisplaystate.CreateChild(EldalorDocControlBase.s_CtrlDisplayElementSymbol) as EldalorDocCtrlDisplayElement;
                CommonSymbolBlock = symbolElement.CreateChild("", typeof(EldalorDocImageBlock).Name) as EldalorDocImageBlock;
            }
        }

        private void CreateDisplayStateUndefined()
        {
            var undefinedDisplaystate = CtrlDisplayStates.CreateChild(EldalorDocControlBase.s_CtrlDisplayStateUndefined) as EldalorDocCtrlDisplayState;

            if (undefinedDisplaystate != null)
            {
                var valueElement = undefinedDisplaystate.CreateChild(EldalorDocControlBase.s_CtrlDisplayElementValue) as EldalorDocCtrlDisplayElement;
                UndefinedValueTextBlock = valueElement.CreateChild("", typeof(EldalorDocTextBlock).Name) as EldalorDocTextBlock;
            }
        }

        public void Config(string valueType, string name, string defaultLabel, string unit0, string unit1
                            ,string undefinedLabel, string decimalPlaces, string icon, string symCon)
        {
            ValueType = valueType;
            Name = defaultLabel;
            DefaultDecimalPlaces = decimalPlaces;
            DefaultUnit = unit0;
            // Setting ConnectionName renames the first connection, or adds one when there is none.
            ConnectionName = symCon;
           
            if (CommonSymbolBlock != null) CommonSymbolBlock.Source = icon;
            if (UndefinedValueTextBlock != null) UndefinedValueTextBlock.Text = undefinedLabel;
        }

        public bool IsPlaceHolder()
        {
            return false;
        }
    }
}
