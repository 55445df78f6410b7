using System;

namespace BelviVel
{
    public interface IEldalorDocWeatherValue
    {

        /// <summary>
        /// Either a weather kind such as wind speed, or a clock or scene kind such as system time.
        /// </summary>
        string ValueType { get; set; }
        string Name { get; set; }
        string ConnectionName { get; set; }
        string Icon { get; set; }

        /// <param name="valueType">weather (i.e wind speed) or clock,scene (i.e system time)</param>
        /// <param name="name">name displayed in clock/weather page</param>
        /// <param name="defaultLabel">e.g -, yesterday, today for day forecasts</param>
        /// <param name="unit0">kmh</param>
        /// <param name="unit1">mph</param>
        /// <param name="undefinedLabel">e.g. &lt;INVALID&gt; or (Off)</param>
        void Config(string valueType, string name,
            string defaultLabel, // e.g -, yesterday, today for day forecasts
            string unit0, // kmh
            string unit1, //mph
            string undefinedLabel, // e.g. <INVALID> or (Off)
            string decimalPlaces,
            string icon,
          string symCon);

        /// <summary>
        /// True when this entry only reserves a slot and holds no real value.
        /// </summary>
        bool IsPlaceHolder();
    }
}
