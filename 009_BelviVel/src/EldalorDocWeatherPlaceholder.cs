/*
 * Represents a weather value control that always reports itself as a placeholder. Config stores
 * the value type and uses the default label as the control's Name. DefaultLabel and Icon keep
 * whatever was set through their properties.
 */
using log4net;
using System;

namespace BelviVel {
  [Serializable]
  public class EldalorDocWeatherPlaceholder : EldalorDocControl, IEldalorDocWeatherValue {

    public string ValueType { get; set; }

    public string DefaultLabel { get; set; }

    public string Icon { get; set; }

    public EldalorDocWeatherPlaceholder() : this("", null) {
    }

    public EldalorDocWeatherPlaceholder(string name, EldalorDocBase parent) : base(name, parent) {
    }

    public void Config(string valueType, string name, string defaultLabel, string unit0, string unit1, string undefinedLabel, string decimalPlaces, string icon, string symCon) {
      ValueType = valueType;
      Name = defaultLabel;
    }

    /// <summary>
    /// Returns true in every case for this type.
    /// </summary>
    public bool IsPlaceHolder() {
      return true;
    }
  }
}
