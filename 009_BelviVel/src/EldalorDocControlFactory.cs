/*
 * Keeps one shared table that maps each control name used in the XML to the control class it
 * builds, and back again. The single instance is built when the class is first used. Its
 * constructor fills a name set and two dictionaries, one for each direction, in a single pass.
 * Create turns a name into a new control, and the two GetXmlName methods turn a control or a
 * control type back into its name. An unknown key is logged as a warning rather than thrown.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace BelviVel
{
    public class EldalorDocControlFactory
    {
        /// <summary>
        /// Static fields are set in the order they appear, so the logger exists before s_Instance
        /// runs the constructor.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(typeof(EldalorDocControlFactory));

        static readonly EldalorDocControlFactory s_Instance = new EldalorDocControlFactory();
        public static EldalorDocControlFactory Instance
        {
            get
            {
                return s_Instance;
            }
        }
        /// <summary>
        /// Holds the same keys as m_StringToControlType, kept as a set so callers can test whether
        /// a name is known.
        /// </summary>
        public HashSet<string> ControlNames { get; private set; }
        Dictionary<string, Type> m_StringToControlType = new Dictionary<string, Type>();
        Dictionary<Type, string> m_ControlTypeToString = new Dictionary<Type, string>();
        
        /// <summary>
        /// Registers 22 pairs. Dictionary.Add throws on a repeated key, so every name and every
        /// type may appear only once; a repeat here would fail the static setup and leave the
        /// factory unusable.
        /// </summary>
        private EldalorDocControlFactory()
        {
            ControlNames = new HashSet<string>();
            AddControlNameAndType("SwitchControl", typeof(EldalorDocSwitch));
            AddControlNameAndType("RoomTempModeControl", typeof(EldalorDocControlMode));
            AddControlNameAndType("DimmerControl", typeof(EldalorDocDimmer));
            AddControlNameAndType("SlatControl", typeof(EldalorDocSlatBlind));
            AddControlNameAndType("BasicSetPointControl", typeof(EldalorDocBasicRefValue));
            AddControlNameAndType("MultiReadControl", typeof(EldalorDocMultiReadOnly));
            AddControlNameAndType("BlindControl", typeof(EldalorDocBlindControl));
            AddControlNameAndType("BasicSetPointShiftControl", typeof(EldalorDocBasicRefValueOffset));
            AddControlNameAndType("BinaryDisplayControl", typeof(EldalorDocBinaryDisplay));
            AddControlNameAndType("TimeSwitchControl", typeof(EldalorDocTimeSwitch));
            AddControlNameAndType("CsChartControl", typeof(EldalorDocCsChart));
            AddControlNameAndType("ColourControl", typeof(EldalorDocColourControl));
            AddControlNameAndType("TunableWhiteControl", typeof(EldalorDocTunableWhiteControl));
            AddControlNameAndType("DimmerKnobControl", typeof(EldalorDocDimmerKnob));
            AddControlNameAndType("AnalogKnobControl", typeof(EldalorDocAnalogKnob));
            AddControlNameAndType("StoreSceneControl", typeof(EldalorDocStoreScene));
            AddControlNameAndType("AnalogDisplayControl", typeof(EldalorDocAnalogDisplayControl));
            AddControlNameAndType("ColourDisplayControl", typeof(EldalorDocColourDisplay));
            AddControlNameAndType("RoomTempModeSwitchOverControl", typeof(EldalorDocControlModeSwitchOver));
            AddControlNameAndType("WeatherAnalogValueControl", typeof(EldalorDocWeatherAnalogValue));
            AddControlNameAndType("WeatherBinaryValueControl", typeof(EldalorDocWeatherBinaryValue));
            AddControlNameAndType("WeatherPlaceholder", typeof(EldalorDocWeatherPlaceholder));
        }

        /// <summary>
        /// Writes all three collections together so the name set, the forward map and the reverse
        /// map stay in step.
        /// </summary>
        void AddControlNameAndType(string name, Type type)
        {
            ControlNames.Add(name);
            m_StringToControlType.Add(name, type);
            m_ControlTypeToString.Add(type, name);
        }
        
        /// <summary>
        /// Returns null for an unknown name. Activator.CreateInstance uses the type's public
        /// parameterless constructor, and the "as" cast gives null if the registered type is not an
        /// EldalorDocControl. A null name makes TryGetValue throw.
        /// </summary>
        public EldalorDocControl Create(string xmlName)
        {
            EldalorDocControl result = null;
            Type t;
            if (m_StringToControlType.TryGetValue(xmlName, out t))
            {
                result = Activator.CreateInstance(t) as EldalorDocControl;
            }
            else if (log.IsWarnEnabled)
            {
                log.Warn("Unknown Control type: " + xmlName);
            }
            return result;
        }

        /// <summary>
        /// A null control gives an empty string. The lookup uses the exact runtime type, so a
        /// subclass of a registered type is not found; in that case TryGetValue sets result to null
        /// and null is returned.
        /// </summary>
        public string GetXmlNameForControl(EldalorDocControl control)
        {
            if (control == null)
            {
                return string.Empty;
            }
            string result = null;
            if (! m_ControlTypeToString.TryGetValue(control.GetType(), out result))
            {
                if (log.IsWarnEnabled) log.Warn("Unknown Control type: " + control.GetType().ToString());
            }

            return result;
        }

        public string GetXmlNameForControlType(Type controlType)
        {
            if (controlType == null)
            {
                return string.Empty;
            }
            // This empty-string start value is overwritten by TryGetValue, so an unknown type
            // returns null, not empty.
            string result = string.Empty;
            if (!m_ControlTypeToString.TryGetValue(controlType, out result))
            {
                if (log.IsWarnEnabled)
                {
                    log.Warn("Unknown Control type: " + controlType.ToString());
                }
            }

            return result;
        }
    }
}
