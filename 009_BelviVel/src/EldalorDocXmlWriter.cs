/*
 * Serializes an in-memory project model into one namespaced XML file, walking it from the project
 * root through configurations, settings, sheet layout, special control lists, sites and the
 * building hierarchy down to each control's display states and connections. Every Write* method
 * appends to the single XmlWriter held in a field, so they only work while WriteDocument's using
 * block is open, and the order of calls is the order of elements in the file. Each control goes
 * through one routine that writes common attributes, then type-specific attributes chosen by its
 * exact runtime type, then display states and connections. Several sections filter what they
 * write: inactive chart configurations, configurations without a valid connection, free channels,
 * controls lacking a usable connection, and KNX group-address connections with a part equal to
 * UInt32.MaxValue are left out. Any exception during a save is logged and kept in WriteException,
 * and WriteDocument reports the outcome as a bool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace BelviVel
{
    /// <summary>
    /// Each instance is bound to one file path and one project when it is built; WriteDocument can
    /// be called more than once, and each call rebuilds the whole file from the current state of
    /// the project.
    /// </summary>
    public class EldalorDocXmlWriter
    {
        /// <summary>
        /// Used for the save failure in WriteDocument and for the warning about control types that
        /// have no registered attribute writer.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(EldalorDocXmlWriter));
        /// <summary>
        /// Assigned only in WriteDocument's catch block; nothing in this class resets it, so it
        /// keeps the exception from the most recent failed save.
        /// </summary>
        public Exception WriteException { get; protected set; }
        private string m_filePath;
        private EldalorDocProject m_docProject;
        private XmlWriterSettings m_xmlWriterSettings;
        /// <summary>
        /// Assigned by the using statement in WriteDocument and disposed when that block ends, so
        /// every private Write* method that uses it must run inside that block.
        /// </summary>
        private XmlWriter m_xmlWriter;
        /// <summary>
        /// Passed to every WriteStartElement; once the root element declares it as the default
        /// namespace, child elements in the same namespace need no prefix or repeated declaration.
        /// </summary>
        private string m_ns;
        /// <summary>
        /// Each registered implementation casts its argument to the concrete type it was registered
        /// for.
        /// </summary>
        private delegate void WriteControlAttributesDelegate(EldalorDocControl control);
        /// <summary>
        /// Keyed by exact runtime type, so a class derived from a registered type finds no entry.
        /// </summary>
        private IDictionary<Type, WriteControlAttributesDelegate> m_ControlTypeToWriteFctMap = new Dictionary<Type, WriteControlAttributesDelegate>();

        /// <summary>
        /// Only stores the inputs and prepares settings and the type map; the file itself is opened
        /// only by WriteDocument.
        /// </summary>
        public EldalorDocXmlWriter(string filePath, EldalorDocProject docProject)
        {
            m_docProject = docProject;
            m_filePath = filePath;

            m_xmlWriterSettings = new XmlWriterSettings();
            // Encoding.Unicode is UTF-16 little-endian, so the file begins with a byte order mark
            // and the XML declaration names utf-16.
            m_xmlWriterSettings.Encoding = Encoding.Unicode;
            m_xmlWriterSettings.Indent = true;
            // Every element is closed with a full end tag (WriteFullEndElement): the reader's loops
            // wait for the end tag of the element they read, which a self-closing element lacks.
            m_ns = "http://www.welletra.com/SyvoVo/1.3";

            // Must run before any save, because WriteControlTypeSpecificAttributes looks controls
            // up in this map.
            FillControlTypeToWriteFctMap();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so each type can be
        /// registered only once; control types not listed here, such as EldalorDocCsChart, still
        /// get their element, but only with base attributes, display states and connections.
        /// </summary>
        private void FillControlTypeToWriteFctMap()
        {
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocSwitch), WriteSwitchAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocControlMode), WriteControlModeAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocDimmer), WriteDimmerAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocSlatBlind), WriteSlatBlindAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocBasicRefValue), WriteBasicRefValueAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocMultiReadOnly), WriteMultiReadOnlyAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocBlindControl), WriteBlindControlAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocBasicRefValueOffset), WriteBasicRefValueOffsetAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocColourControl), WriteColourControlAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocTunableWhiteControl), WriteTunableWhiteControlAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocDimmerKnob), WriteDimmerKnobAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocWeatherAnalogValue), WriteWeatherAnalogValueControlAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocWeatherBinaryValue), WriteWeatherBinaryValueControlAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocWeatherPlaceholder), WriteWeatherPlaceholderAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocAnalogDisplayControl), WriteAnalogDisplayControlAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocColourDisplay), WriteColourDisplayControlAttributes);
            m_ControlTypeToWriteFctMap.Add(typeof(EldalorDocControlModeSwitchOver), WriteControlModeSwitchOverControlAttributes);
        }

        /// <summary>
        /// Returns true after the whole project was written and the writer closed, false on any
        /// exception, which is then logged and kept in WriteException.
        /// </summary>
        public bool WriteDocument()
        {
            try
            {
                // If the existing file cannot be deleted, for example because it is locked, the
                // exception goes to the catch block below and nothing is written.
                if (File.Exists(m_filePath))
                {
                    File.Delete(m_filePath);
                }

                // The using statement disposes the writer on every exit path, which flushes
                // buffered output and closes the file; the field still points at the disposed
                // writer afterwards.
                using (m_xmlWriter = XmlWriter.Create(m_filePath, m_xmlWriterSettings))
                {
                    WriteProject();
                    // The using block's Dispose runs before this value reaches the caller; if
                    // flushing on dispose throws, the catch below takes over and the method
                    // returns false instead.
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Error("Das Projekt konnte nicht gespeichert werden ", ex);
                // Kept so callers can see what failed, since the bool alone carries no reason.
                WriteException = ex;
            }

            return false;
        }

        /// <summary>
        /// Writes the root element and then each top-level section in a fixed order; sections
        /// passed through a null check (chart configurations, store-scene and time-switch
        /// configurations, settings, chart controls) are left out entirely when null, while the
        /// others always produce their wrapper element, even when empty.
        /// </summary>
        private void WriteProject()
        {
            m_xmlWriter.WriteStartElement("Project", m_ns);
            m_xmlWriter.WriteAttributeString("Version", "1.3");
            // The braces are added here, so the attribute is "{" followed by StrGUID and "}".
            m_xmlWriter.WriteAttributeString("Id", "{" + m_docProject.StrGUID + "}");

            WriteProjectInfo();
            WriteGroupRanges(m_docProject.GroupRanges);
            WriteTimeSwitchConfigurations(m_docProject.TimeSwitchConfigurations);
            WriteCsChartsConfigurations(m_docProject.CsChartsConfigurations);
            WriteStoreSceneConfigurations(m_docProject.StoreSceneConfigurations);
            WriteProjectSettings();
            WriteSheetConfiguration();
            WriteTimeSwitches(m_docProject.TimeSwitches);
            WriteCsCharts(m_docProject.Charts);
            WriteStoreScenes(m_docProject.StoreScenes);
            WriteWeatherValues(m_docProject.WeatherValues);
            WriteEmbeddedUrlSites(m_docProject.EmbeddedUrlSites);
            WriteStatusSites(m_docProject.StatusSites);
            WriteCentralSites(m_docProject.CentralSites);
            WriteBuildings();

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// The wrapper element is written whenever the collection exists, even if no configuration
        /// is active and it ends up empty.
        /// </summary>
        private void WriteCsChartsConfigurations(EldalorDocCsChartsConfigurations configurations)
        {
            if (configurations == null) return;

            m_xmlWriter.WriteStartElement("CsChartsConfigurations", m_ns);
            foreach (EldalorDocCsChartConfiguration configuration in configurations)
            {
                // Inactive configurations are not written at all, so they are absent from the
                // saved file.
                if (configuration.IsActive) WriteCsChartConfiguration(configuration);
            }
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteCsChartConfiguration(EldalorDocCsChartConfiguration configuration)
        {
            if (configuration == null) return;

            m_xmlWriter.WriteStartElement("CsChartConfiguration", m_ns);
            m_xmlWriter.WriteAttributeString("Number", configuration.Number.ToString());
            m_xmlWriter.WriteAttributeString("Name", configuration.Name);

            // Connections are written straight under the configuration element through
            // WriteConnection, without the Connections wrapper that WriteConnections adds.
            foreach (EldalorDocConnection eldalorConnection in configuration.Connections.Children)
            {
                WriteConnection(eldalorConnection);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteStoreSceneConfigurations(EldalorDocStoreSceneConfigurations configurations)
        {
            if (configurations == null) return;

            m_xmlWriter.WriteStartElement("StoreSceneConfigurations", m_ns);
            foreach (EldalorDocStoreSceneConfiguration configuration in configurations)
            {
                WriteStoreSceneConfiguration(configuration);
            }
            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Shared shape with WriteTimeSwitchConfiguration: Name and Connection attributes, a
        /// Connections element, then a Channels element; an invalid configuration produces no
        /// element at all.
        /// </summary>
        private void WriteStoreSceneConfiguration(EldalorDocStoreSceneConfiguration configuration)
        {
            // save only configurations with a valid connection
            if (configuration.IsValidConnection())
            {
                m_xmlWriter.WriteStartElement("StoreSceneConfiguration", m_ns);
                m_xmlWriter.WriteAttributeString("Name", configuration.Name);
                m_xmlWriter.WriteAttributeString("Connection", configuration.Connection);
                WriteConnections(configuration);
                // Store scenes pass true so each channel carries an Active attribute; time-switch
                // configurations pass false and omit it.
                WriteChannels(configuration, true);
                m_xmlWriter.WriteFullEndElement();
            }
        }

        private void WriteTimeSwitchConfigurations(EldalorDocTimeSwitchConfigurations configurations)
        {
            if (configurations == null) return;

            m_xmlWriter.WriteStartElement("TimeSwitchConfigurations", m_ns);
            foreach (EldalorDocTimeSwitchConfiguration configuration in configurations)
            {
                WriteTimeSwitchConfiguration(configuration);
            }
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteTimeSwitchConfiguration(EldalorDocTimeSwitchConfiguration configuration)
        {
            // save only configurations with a valid connection
            if (configuration.IsValidConnection())
            {
                m_xmlWriter.WriteStartElement("TimeSwitchConfiguration", m_ns);
                m_xmlWriter.WriteAttributeString("Name", configuration.Name);
                m_xmlWriter.WriteAttributeString("Connection", configuration.Connection);
                WriteConnections(configuration);
                WriteChannels(configuration, false);
                m_xmlWriter.WriteFullEndElement();
            }
        }

        /// <summary>
        /// Free channels are skipped, so the Number values in the file can have gaps: channels 1, 2
        /// and 3 with channel 2 free give Channel elements numbered 1 and 3 only.
        /// </summary>
        private void WriteChannels(EldalorDocGenericConnectionChannelConf configuration, bool writeActive)
        {
            m_xmlWriter.WriteStartElement("Channels", m_ns);
            foreach (EldalorDocChannel genericConnectionChannel in configuration.Channels)
            {
                if (genericConnectionChannel.IsFree) continue;

                WriteChannel(genericConnectionChannel, writeActive);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteChannel(EldalorDocChannel channel, bool writeActive)
        {
            m_xmlWriter.WriteStartElement("Channel", m_ns);
            m_xmlWriter.WriteAttributeString("Number", channel.Number.ToString());
            if (writeActive)
            {
                // XmlConvert.ToString(bool) gives lowercase "true" or "false", the XML Schema
                // form, unlike bool.ToString which gives "True" or "False".
                m_xmlWriter.WriteAttributeString("Active", XmlConvert.ToString(channel.Active));
            }

            // Like chart configurations, a channel lists its connections directly, without a
            // Connections wrapper.
            foreach (EldalorDocConnection eldalorConnection in channel.Connections.Children)
            {
                WriteConnection(eldalorConnection);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteCsCharts(EldalorDocCsCharts eldalorDocCharts)
        {
            if (eldalorDocCharts == null) return;

            m_xmlWriter.WriteStartElement("CsChartControls", m_ns);
            // Passing false writes every chart control, whether or not it has a connection name.
            WriteControls(eldalorDocCharts, false);
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteProjectSettings()
        {
            if (m_docProject.Settings == null) return;

            m_xmlWriter.WriteStartElement("ProjectSettings", m_ns);
            WriteFontAttribute(m_docProject.Settings.Font);
            // Any connection type other than Direct is written as "symbolic".
            string tokenConType = "symbolic";
            if (m_docProject.Settings.DefaultConnectionType == EldalorDocConnection.eConnectionType.Direct)
            {
                tokenConType = "direct";
            }
            m_xmlWriter.WriteAttributeString("DefaultConnectionType", tokenConType);

            // Written as element text rather than an attribute, so the writer escapes it as
            // content; XmlWriter.WriteString writes no content for a null or empty string, leaving
            // an empty element.
            m_xmlWriter.WriteStartElement("PlaceholderSiteText", m_ns);
            m_xmlWriter.WriteString(m_docProject.Settings.PlaceholderSiteText);
            m_xmlWriter.WriteFullEndElement();

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteProjectInfo()
        {
            m_xmlWriter.WriteStartElement("ProjectInfo", m_ns);
            m_xmlWriter.WriteAttributeString("ProjectName", m_docProject.Info.Name);
            m_xmlWriter.WriteAttributeString("Author", m_docProject.Info.Author);
            // Both dates go through WriteDateAttribute, which reformats them into one fixed layout
            // instead of copying the stored string.
            WriteDateAttribute("CreationDate", m_docProject.Info.CreationDate);

            WriteDateAttribute("RevisionDate", m_docProject.Info.RevisionDate);
            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// The building hierarchy nests as Building, Levels, Level, Rooms, Room, Functions,
        /// Function and Controls, each level wrapping its children in a plural element.
        /// </summary>
        private void WriteBuilding(EldalorDocBuilding building)
        {
            m_xmlWriter.WriteStartElement("Building", m_ns);
            m_xmlWriter.WriteAttributeString("Name", building.Name);
            WriteFontAttribute(building.Font);

            WriteBuildingLevels(building);

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteBuildingLevels(EldalorDocBuilding building)
        {
            m_xmlWriter.WriteStartElement("Levels", m_ns);
            foreach (EldalorDocLevel child in building.Children)
            {
                WriteBuildingLevel(child);
            }
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteBuildingLevel(EldalorDocLevel level)
        {
            m_xmlWriter.WriteStartElement("Level", m_ns);
            m_xmlWriter.WriteAttributeString("Name", level.Name);
            WriteFontAttribute(level.Font);

            WriteRooms(level);

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Each project child is cast to EldalorDocBuilding by the foreach; a child of another type
        /// throws InvalidCastException, which WriteDocument catches, failing the whole save.
        /// </summary>
        private void WriteBuildings()
        {
            m_xmlWriter.WriteStartElement("Buildings", m_ns);

            foreach (EldalorDocBuilding child in m_docProject.Children)
            {
                WriteBuilding(child);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteRooms(EldalorDocLevel level)
        {
            m_xmlWriter.WriteStartElement("Rooms", m_ns);

            foreach (EldalorDocRoom child in level.Children)
            {
                WriteRoom(child);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteRoom(EldalorDocRoom room)
        {
            m_xmlWriter.WriteStartElement("Room", m_ns);
            m_xmlWriter.WriteAttributeString("Name", room.Name);
            // Room filter is written next to the name; the font attribute follows only when set.
            m_xmlWriter.WriteAttributeString("Filter", room.Filter);
            WriteFontAttribute(room.Font);

            WriteControlGroups(room);

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Control groups are stored under the element names Functions and Function, which are
        /// unrelated to the FunctionConfs section written by WriteFunctions.
        /// </summary>
        private void WriteControlGroups(EldalorDocRoom room)
        {
            m_xmlWriter.WriteStartElement("Functions", m_ns);
            foreach (EldalorDocControlGroup eldalorControlGroup in room.Children)
            {
                WriteControlGroup(eldalorControlGroup);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteControlGroup(EldalorDocControlGroup controlGroup)
        {
            m_xmlWriter.WriteStartElement("Function", m_ns);
            m_xmlWriter.WriteAttributeString("Name", controlGroup.Name);
            WriteFontAttribute(controlGroup.Font);

            WriteControls(controlGroup, false);

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// With the flag set, used for status and central sites, a control whose ConnectionName is
        /// null or empty is skipped; with it clear every child is written.
        /// </summary>
        private void WriteControls(EldalorDocContainer ctrlsContainer, Boolean dontWriteControlsWithoutConnection)
        {
            m_xmlWriter.WriteStartElement("Controls", m_ns);
            foreach (EldalorDocControl eldalorControl in ctrlsContainer.Children)
            {
                if (dontWriteControlsWithoutConnection)
                {
                    if (!String.IsNullOrEmpty(eldalorControl.ConnectionName))
                    {
                        WriteControl(eldalorControl);
                    }
                }
                else
                {
                    WriteControl(eldalorControl);
                }
            }

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// With the flag set, only children implementing IEldalorDocWeatherValue are considered,
        /// and of those only ones whose ValueType starts with "placeholder" or that have a
        /// connection name; children of any other type are not written in that mode.
        /// </summary>
        private void WriteWeatherControls(EldalorDocContainer ctrlsContainer, Boolean dontWriteControlsWithoutConnection)
        {
            m_xmlWriter.WriteStartElement("Controls", m_ns);
            foreach (EldalorDocControl eldalorControl in ctrlsContainer.Children)
            {
                if (dontWriteControlsWithoutConnection)
                {
                    IEldalorDocWeatherValue weatherCtrl = eldalorControl as IEldalorDocWeatherValue;
                    if (weatherCtrl != null)
                    {
                        // A null ValueType throws NullReferenceException here, which aborts the
                        // save through WriteDocument's catch.
                        Boolean isPlaceholder = weatherCtrl.ValueType.StartsWith("placeholder");
                        if (isPlaceholder || !String.IsNullOrEmpty(eldalorControl.ConnectionName))
                        {
                            WriteControl(eldalorControl);
                        }
                    }
                }
                else
                {
                    WriteControl(eldalorControl);
                }
            }

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Controls for which the factory returns no XML name are dropped without a log entry.
        /// Attributes must be written right after WriteStartElement and before any child element,
        /// which is why base and type-specific attributes come before display states and
        /// connections.
        /// </summary>
        private void WriteControl(EldalorDocControl control)
        {
            string xmlNameForControl = EldalorDocControlFactory.Instance.GetXmlNameForControl(control);
            if (xmlNameForControl != null)
            {
                m_xmlWriter.WriteStartElement(xmlNameForControl, m_ns);

                WriteControlBaseAttributes(control);

                WriteControlTypeSpecificAttributes(control);

                WriteCtrlDisplayStates(control.CtrlDisplayStates);

                // The is test also matches classes derived from EldalorDocCsChart, so those get
                // colour connections as well.
                if (control is EldalorDocCsChart)
                {
                    WriteChartConnectionsWithColor(control);
                }
                else
                {
                    WriteConnections(control);
                }

                m_xmlWriter.WriteFullEndElement();
            }
        }

        /// <summary>
        /// The position of a connection in the chart's list chooses its colour: index 0 to 3 map to
        /// the first to fourth colour, later ones get no Color attribute. Skipped entries still use
        /// up an index, so with connections A, B and C where B is used by no chart configuration, A
        /// gets FirstConnStrColor, B is omitted and C gets ThirdConnStrColor.
        /// </summary>
        private void WriteChartConnectionsWithColor(EldalorDocControl control)
        {
            var chart = control as EldalorDocCsChart;
            if (chart == null) return;

            m_xmlWriter.WriteStartElement("Connections", m_ns);

            for (int i = 0; i < chart.Connections.Children.Count; i++)
            {
                var con = chart.Connections.Children[i] as EldalorDocConnection;
                if (con != null)
                {
                    // Only connections that a chart configuration reports as used are written.
                    if (_ExistsChartConfiguration(con.Name))
                    {
                        m_xmlWriter.WriteStartElement("Connection", m_ns);
                        m_xmlWriter.WriteAttributeString("Name", con.Name);

                        switch (i)
                        {
                            case 0:
                                m_xmlWriter.WriteAttributeString("Color", chart.FirstConnStrColor);
                                break;
                            case 1:
                                m_xmlWriter.WriteAttributeString("Color", chart.SecondConnStrColor);
                                break;
                            case 2:
                                m_xmlWriter.WriteAttributeString("Color", chart.ThirdConnStrColor);
                                break;
                            case 3:
                                m_xmlWriter.WriteAttributeString("Color", chart.FourthConnStrColor);
                                break;
                            default: break;
                        }
                        m_xmlWriter.WriteFullEndElement();
                    }
                }
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private bool _ExistsChartConfiguration(string chartConnectionName)
        {
            return m_docProject.CsChartsConfigurations.IsConnectionUsed(chartConnectionName);
        }

        /// <summary>
        /// Name is always written; Font only when set.
        /// </summary>
        private void WriteControlBaseAttributes(EldalorDocControl control)
        {
            if (control == null) return;

            m_xmlWriter.WriteAttributeString("Name", control.Name);
            WriteFontAttribute(control.Font);
        }

        /// <summary>
        /// Null and empty fonts leave the attribute out rather than writing an empty one.
        /// </summary>
        private void WriteFontAttribute(string font)
        {
            if (!String.IsNullOrEmpty(font))
            {
                m_xmlWriter.WriteAttributeString("Font", font);
            }
        }

        /// <summary>
        /// Lookup uses the exact runtime type; on no match the element keeps only its base
        /// attributes and a warning is logged.
        /// </summary>
        private void WriteControlTypeSpecificAttributes(EldalorDocControl control)
        {
            WriteControlAttributesDelegate fct = null;
            if (m_ControlTypeToWriteFctMap.TryGetValue(control.GetType(), out fct))
            {
                fct(control);
            }
            else
            {
                // The IsWarnEnabled check avoids building the message string when warnings are
                // switched off.
                if (log.IsWarnEnabled) log.Warn("No attribute Writer for " + control.GetType().ToString());
            }
        }

        private void WriteSwitchAttributes(EldalorDocControl control)
        {
            // The cast cannot fail here, because this writer is registered only under the exact
            // type EldalorDocSwitch and is looked up by GetType.
            EldalorDocSwitch eldalorControl = (EldalorDocSwitch)control;
            m_xmlWriter.WriteAttributeString("Type", eldalorControl.SwitchType);
        }

        private void WriteControlModeAttributes(EldalorDocControl control)
        {
            EldalorDocControlMode eldalorControl = (EldalorDocControlMode)control;
            m_xmlWriter.WriteAttributeString("Type", eldalorControl.ControlModeType);
            m_xmlWriter.WriteAttributeString("EvaluationType", eldalorControl.EvaluationType);
        }

        private void WriteDimmerAttributes(EldalorDocControl control)
        {
            EldalorDocDimmer eldalorControl = (EldalorDocDimmer)control;

            WriteMinMaxAttributes(eldalorControl);

            m_xmlWriter.WriteAttributeString("StepWidth", eldalorControl.StepWidth.ToString());
        }

        private void WriteDimmerKnobAttributes(EldalorDocControl control)
        {
            EldalorDocDimmerKnob eldalorControl = (EldalorDocDimmerKnob)control;

            WriteMinMaxAttributes(eldalorControl);

            m_xmlWriter.WriteAttributeString("StepWidth", eldalorControl.StepWidth.ToString());
        }

        private void WriteColourControlAttributes(EldalorDocControl control)
        {
            EldalorDocColourControl eldalorControl = (EldalorDocColourControl)control;

            // Colour controls write only DefaultMinValue and DefaultMaxValue, not MinValue and
            // MaxValue.
            WriteDefaultMinMaxAttributes(eldalorControl);
        }

        private void WriteTunableWhiteControlAttributes(EldalorDocControl control)
        {
            EldalorDocTunableWhiteControl eldalorControl = (EldalorDocTunableWhiteControl)control;

            // Tunable white writes both pairs, in the order MinValue, MaxValue, DefaultMinValue,
            // DefaultMaxValue.
            WriteMinMaxAttributes(eldalorControl);
            WriteDefaultMinMaxAttributes(eldalorControl);
        }

        private void WriteWeatherAnalogValueControlAttributes(EldalorDocControl control)
        {
            EldalorDocWeatherAnalogValue eldalorControl = (EldalorDocWeatherAnalogValue)control;

            m_xmlWriter.WriteAttributeString("Type", eldalorControl.ValueType);
            // DefaultDecimalPlaces and DefaultUnit are written exactly as stored, without any
            // number formatting.
            m_xmlWriter.WriteAttributeString("DefaultDecimalPlaces", eldalorControl.DefaultDecimalPlaces);
            m_xmlWriter.WriteAttributeString("DefaultUnit", eldalorControl.DefaultUnit);
        }

        private void WriteWeatherBinaryValueControlAttributes(EldalorDocControl control)
        {
            EldalorDocWeatherBinaryValue eldalorControl = (EldalorDocWeatherBinaryValue)control;
            m_xmlWriter.WriteAttributeString("Type", eldalorControl.ValueType);
        }

        private void WriteWeatherPlaceholderAttributes(EldalorDocControl control)
        {
            EldalorDocWeatherPlaceholder eldalorControl = (EldalorDocWeatherPlaceholder)control;
            m_xmlWriter.WriteAttributeString("Type", eldalorControl.ValueType);
        }

        private void WriteSlatBlindAttributes(EldalorDocControl control)
        {
            EldalorDocSlatBlind eldalorControl = (EldalorDocSlatBlind)control;

            WriteMinMaxAttributes(eldalorControl);
        }

        private void WriteBasicRefValueAttributes(EldalorDocControl control)
        {
            EldalorDocBasicRefValue eldalorControl = (EldalorDocBasicRefValue)control;

            WriteMinMaxAttributes(eldalorControl);
        }

        private void WriteMultiReadOnlyAttributes(EldalorDocControl control)
        {
            EldalorDocMultiReadOnly eldalorControl = (EldalorDocMultiReadOnly)control;

            WriteMinMaxAttributes(eldalorControl);
        }

        private void WriteBlindControlAttributes(EldalorDocControl control)
        {
            EldalorDocBlindControl eldalorControl = (EldalorDocBlindControl)control;

            WriteMinMaxAttributes(eldalorControl);
        }

        private void WriteBasicRefValueOffsetAttributes(EldalorDocControl control)
        {
            EldalorDocBasicRefValueOffset eldalorControl = (EldalorDocBasicRefValueOffset)control;

            WriteMinMaxAttributes(eldalorControl);

            // InvariantCulture keeps a dot as decimal separator whatever the machine's locale, so
            // a value of 0.5 is written as "0.5" and not "0,5" under a German culture.
            m_xmlWriter.WriteAttributeString("SymmetricOffsetSize", eldalorControl.SymmetricOffsetSize.ToString(CultureInfo.InvariantCulture));

            m_xmlWriter.WriteAttributeString("StepSize", eldalorControl.StepSize.ToString(CultureInfo.InvariantCulture));
        }

        private void WriteAnalogDisplayControlAttributes(EldalorDocControl control)
        {
            EldalorDocAnalogDisplayControl eldalorControl = (EldalorDocAnalogDisplayControl)control;

            WriteMinMaxAttributes(eldalorControl);

            m_xmlWriter.WriteAttributeString("Unit", eldalorControl.Unit);
            // Unlike the weather analog value, DecimalPlaces here is formatted with
            // InvariantCulture.
            m_xmlWriter.WriteAttributeString("DecimalPlaces", eldalorControl.DecimalPlaces.ToString(CultureInfo.InvariantCulture));
        }

        private void WriteColourDisplayControlAttributes(EldalorDocControl control)
        {
            EldalorDocColourDisplay eldalorControl = (EldalorDocColourDisplay)control;

            WriteMinMaxAttributes(eldalorControl);
            WriteDefaultMinMaxAttributes(eldalorControl);

            // Type and Shape follow the four min/max attributes written just above.
            m_xmlWriter.WriteAttributeString("Type", eldalorControl.Type);
            m_xmlWriter.WriteAttributeString("Shape", eldalorControl.Shape);
        }

        private void WriteControlModeSwitchOverControlAttributes(EldalorDocControl control)
        {
            EldalorDocControlModeSwitchOver eldalorControl = (EldalorDocControlModeSwitchOver)control;

            m_xmlWriter.WriteAttributeString("EvaluationType", eldalorControl.EvaluationType);
        }

        /// <summary>
        /// Shared by every control type that has a value range; both bounds use the invariant
        /// culture.
        /// </summary>
        private void WriteMinMaxAttributes(IEldalorDocControlWithMinMaxValue controlWthMinMax)
        {
            m_xmlWriter.WriteAttributeString("MinValue", controlWthMinMax.MinValue.ToString(CultureInfo.InvariantCulture));

            m_xmlWriter.WriteAttributeString("MaxValue", controlWthMinMax.MaxValue.ToString(CultureInfo.InvariantCulture));
        }

        private void WriteDefaultMinMaxAttributes(IEldalorDocControlWithDefaultMinMaxValue controlWithDefaultMinMax)
        {
            m_xmlWriter.WriteAttributeString("DefaultMinValue", controlWithDefaultMinMax.DefaultMinValue.ToString(CultureInfo.InvariantCulture));

            m_xmlWriter.WriteAttributeString("DefaultMaxValue", controlWithDefaultMinMax.DefaultMaxValue.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The CtrlDisplayStates element is always written, even when there are no states, and must
        /// come after all the control's attributes.
        /// </summary>
        private void WriteCtrlDisplayStates(EldalorDocCtrlDisplayStates eldalorDocCtrlDisplayStates)
        {
            m_xmlWriter.WriteStartElement("CtrlDisplayStates", m_ns);
            foreach (EldalorDocCtrlDisplayState eldalorDocDisplayState in eldalorDocCtrlDisplayStates.Children)
            {
                WriteCtrlDisplayState(eldalorDocDisplayState);
            }
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteCtrlDisplayState(EldalorDocCtrlDisplayState state)
        {
            m_xmlWriter.WriteStartElement("CtrlDisplayState", m_ns);
            m_xmlWriter.WriteAttributeString("Name", state.Name);

            foreach (EldalorDocCtrlDisplayElement eldalorDocDisplayElement in state.Children)
            {
                WriteCtrlDisplayElement(eldalorDocDisplayElement);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteCtrlDisplayElement(EldalorDocCtrlDisplayElement element)
        {
            m_xmlWriter.WriteStartElement("CtrlDisplayElement", m_ns);
            m_xmlWriter.WriteAttributeString("Name", element.Name);

            foreach (EldalorDocBase eldalorDocDisplayBlock in element.DisplayBlocks)
            {
                WriteDisplayBlock(eldalorDocDisplayBlock);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Matching is by exact type, so a block of any other type, including a subclass of these
        /// two, is skipped without any output.
        /// </summary>
        private void WriteDisplayBlock(EldalorDocBase eldalorDocDisplayBlock)
        {
            if (eldalorDocDisplayBlock.GetType() == typeof(EldalorDocTextBlock))
            {
                WriteTextBlock((EldalorDocTextBlock)eldalorDocDisplayBlock);
                return;
            }

            if (eldalorDocDisplayBlock.GetType() == typeof(EldalorDocImageBlock))
            {
                WriteImageBlock((EldalorDocImageBlock)eldalorDocDisplayBlock);
            }
        }

        private void WriteTextBlock(EldalorDocTextBlock eldalorDocTextBlock)
        {
            m_xmlWriter.WriteStartElement("TextBlock", m_ns);
            // The Text attribute is left out only when Text equals the empty string; Color is
            // always written.
            if (eldalorDocTextBlock.Text != "")
            {
                m_xmlWriter.WriteAttributeString("Text", eldalorDocTextBlock.Text);
            }

            m_xmlWriter.WriteAttributeString("Color", eldalorDocTextBlock.Color);

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteImageBlock(EldalorDocImageBlock eldalorDocImageBlock)
        {
            m_xmlWriter.WriteStartElement("ImageBlock", m_ns);
            m_xmlWriter.WriteAttributeString("Source", eldalorDocImageBlock.Source);
            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// The Connections wrapper is always written, so a null or unconnected control still gets
        /// an empty Connections element; KNX group-address connections become KnxGaConnection
        /// elements directly, all others go through WriteConnection.
        /// </summary>
        private void WriteConnections(IHasConnections control)
        {
            m_xmlWriter.WriteStartElement("Connections", m_ns);

            if (control != null && control.IsConnected)
            {
                foreach (EldalorDocConnection eldalorConnection in control.Connections.Children)
                {
                    if (eldalorConnection is EldalorDocKnxGaConnection)
                    {
                        WriteKnxGaConnection(eldalorConnection as EldalorDocKnxGaConnection);
                    }
                    else
                    {
                        WriteConnection(eldalorConnection);
                    }
                }
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteKnxGaConnection(EldalorDocKnxGaConnection con)
        {
            // If any of the three parts equals UInt32.MaxValue the connection is skipped entirely
            // and no element is written.
            if (con.MainGroup != UInt32.MaxValue && con.MiddleGroup != UInt32.MaxValue && con.SubGroup != UInt32.MaxValue)
            {
                m_xmlWriter.WriteStartElement("KnxGaConnection", m_ns);
                m_xmlWriter.WriteAttributeString("Name", con.Name);
                m_xmlWriter.WriteAttributeString("Attribute", con.ConnectionAttribute);
                // The parts are written as invariant decimal numbers: MainGroup 1, MiddleGroup 2
                // and SubGroup 3 give the attributes "1", "2" and "3".
                m_xmlWriter.WriteAttributeString("MainGroup", con.MainGroup.ToString(CultureInfo.InvariantCulture));
                m_xmlWriter.WriteAttributeString("MiddleGroup", con.MiddleGroup.ToString(CultureInfo.InvariantCulture));
                m_xmlWriter.WriteAttributeString("SubGroup", con.SubGroup.ToString(CultureInfo.InvariantCulture));
                m_xmlWriter.WriteFullEndElement();
            }
        }

        private void WriteConnection(EldalorDocConnection connection)
        {
            // A connection whose name has this prefix is written as a bare KnxGaConnection element
            // instead of a Connection element with children.
            if (connection.Name.StartsWith("@directdefault-knx-0"))
            {
                WriteKnxGaConnection(connection as EldalorDocKnxGaConnection);
            }
            else
            {
                m_xmlWriter.WriteStartElement("Connection", m_ns);
                m_xmlWriter.WriteAttributeString("Name", connection.Name);
                // Each child is cast to EldalorDocKnxGaConnection and nested inside the Connection
                // element, passing through the same UInt32.MaxValue check.
                foreach (EldalorDocKnxGaConnection knxGaConnection in connection.Children)
                {
                    WriteKnxGaConnection(knxGaConnection);
                }
                m_xmlWriter.WriteFullEndElement();
            }
        }

        /// <summary>
        /// The stored string is parsed and written again in one fixed format.
        /// EldalorDocXml.ReadDateFromStringOrNow takes the current time when the string cannot be read,
        /// so the attribute is always present.
        /// </summary>
        private void WriteDateAttribute(string name, string dateString)
        {
            DateTime date = EldalorDocXml.ReadDateFromStringOrNow(dateString);
            // DateTime.ToString(format) applies the current culture to any culture-sensitive parts
            // of s_WriteDateTimeFormat.
            string strDateTime = date.ToString(EldalorDocXml.s_WriteDateTimeFormat);

            m_xmlWriter.WriteAttributeString(name, strDateTime);
        }

        /// <summary>
        /// Writes the sheet sections in the order Header, FunctionConfs, Favourites, Footer.
        /// </summary>
        private void WriteSheetConfiguration()
        {
            m_xmlWriter.WriteStartElement("SheetConfiguration", m_ns);

            WriteHeader(m_docProject.SheetConfiguartion.Header);

            WriteFunctions(m_docProject.SheetConfiguartion.Functions);

            WriteFavourites(m_docProject.SheetConfiguartion.Favourites);

            WriteFooter(m_docProject.SheetConfiguartion.Footer);

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Every direct child of the group ranges is written as a main group range; nested levels
        /// are handled by WriteGroupRange.
        /// </summary>
        private void WriteGroupRanges(EldalorDocGroupRanges groupRanges)
        {
            m_xmlWriter.WriteStartElement("GroupRanges", m_ns);

            foreach (EldalorDocGroupRange mainGroup in groupRanges.Children)
            {
                WriteGroupRange(mainGroup, true);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// The element name comes from the isMainGroup argument, while the children written depend
        /// on the range's own IsMainGroup or IsMiddleGroup flag: main ranges write their child
        /// ranges as middle ranges, middle ranges write GroupAddress elements, and a range that is
        /// neither writes no children.
        /// </summary>
        private void WriteGroupRange(EldalorDocGroupRange groupRange, bool isMainGroup)
        {
            m_xmlWriter.WriteStartElement(isMainGroup ? "MainGroupRange" : "MiddleGroupRange", m_ns);
            m_xmlWriter.WriteAttributeString("Name", groupRange.Name);
            m_xmlWriter.WriteAttributeString("Desc", groupRange.Description);
            m_xmlWriter.WriteAttributeString("Address", groupRange.Address.ToString(CultureInfo.InvariantCulture));

            if (groupRange.IsMainGroup)
            {
                foreach (EldalorDocGroupRange entry in groupRange.Children)
                {
                    WriteGroupRange(entry, false);
                }
            }
            else if (groupRange.IsMiddleGroup)
            {
                foreach (EldalorDocGroupAddress entry in groupRange.Children)
                {
                    WriteGroupAddress(entry);
                }
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteGroupAddress(EldalorDocGroupAddress groupAddress)
        {
            m_xmlWriter.WriteStartElement("GroupAddress", m_ns);
            // AutoName is written only when true, so a false value leaves no attribute.
            if (groupAddress.AutoName)
            {
                m_xmlWriter.WriteAttributeString("AutoName", "true");
            }
            m_xmlWriter.WriteAttributeString("Name", groupAddress.Name);
            m_xmlWriter.WriteAttributeString("Desc", groupAddress.Description);
            m_xmlWriter.WriteAttributeString("Address", groupAddress.Address.ToString(CultureInfo.InvariantCulture));
            m_xmlWriter.WriteAttributeString("Type", groupAddress.Type);
            m_xmlWriter.WriteAttributeString("SubType", groupAddress.SubType);
            m_xmlWriter.WriteAttributeString("DecimalPlaces", groupAddress.DecimalPlaces.ToString(CultureInfo.InvariantCulture));
            m_xmlWriter.WriteAttributeString("AccessRights", groupAddress.AccessRights);
            string tmpStr = string.Empty;
            // If the source has no token in eSourceToTokenMap, neither Source nor
            // SymbolicConnection is written.
            if (EldalorDocGroupAddress.eSourceToTokenMap.TryGetValue(groupAddress.Source, out tmpStr))
            {
                m_xmlWriter.WriteAttributeString("Source", tmpStr);
                // SymbolicConnection is written only for symbolic-connection and ETS-import
                // sources.
                if (groupAddress.Source == EldalorDocGroupAddress.eSource.SYMBOLIC_CONNECTION || groupAddress.Source == EldalorDocGroupAddress.eSource.ETS_IMPORT)
                {
                    m_xmlWriter.WriteAttributeString("SymbolicConnection", groupAddress.SymbolicConnection);
                }
            }

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Time-switch controls are kept only if their connection leads to a valid time-switch or
        /// store-scene configuration.
        /// </summary>
        private void WriteTimeSwitches(EldalorDocTimeSwitches eldalorDocTimeSwitches)
        {
            m_xmlWriter.WriteStartElement("TimeSwitchControls", m_ns);
            WriteControls_DependingOnGenericConnectionChannelConfs(eldalorDocTimeSwitches);
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteStoreScenes(EldalorDocStoreScenes eldalorDocStoreScenes)
        {
            m_xmlWriter.WriteStartElement("StoreSceneControls", m_ns);
            WriteControls_DependingOnGenericConnectionChannelConfs(eldalorDocStoreScenes);
            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Keeps the Controls wrapper even when every child is filtered out, so an empty list still
        /// produces an element.
        /// </summary>
        internal void WriteControls_DependingOnGenericConnectionChannelConfs(EldalorDocContainer controlContainer)
        {
            m_xmlWriter.WriteStartElement("Controls", m_ns);
            foreach (EldalorDocControl eldalorControl in controlContainer.Children)
            {
                if (_GenericConnectionChannelConfExistsAndValid(eldalorControl.ConnectionName))
                {
                    WriteControl(eldalorControl);
                }
            }

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Searches time-switch configurations first and store-scene configurations second, and
        /// both count for either kind of control: a name that is invalid among time switches but
        /// valid among store scenes returns true.
        /// </summary>
        internal Boolean _GenericConnectionChannelConfExistsAndValid(string genConChanConfConnectionName)
        {
            Boolean existsAndIsValid = false;

            EldalorDocGenericConnectionChannelConf genConChanConf = m_docProject.TimeSwitchConfigurations.GetGenericConnectionChannelConfByConnectionName(genConChanConfConnectionName);
            existsAndIsValid = genConChanConf != null && genConChanConf.IsValidConnection();

            if (!existsAndIsValid)
            {
                // search also in store scenes
                genConChanConf = m_docProject.StoreSceneConfigurations.GetGenericConnectionChannelConfByConnectionName(genConChanConfConnectionName);
                existsAndIsValid = genConChanConf != null && genConChanConf.IsValidConnection();
            }

            return existsAndIsValid;
        }

        private void WriteWeatherValues(EldalorDocWeatherValues weatherValues)
        {
            m_xmlWriter.WriteStartElement("WeatherValues", m_ns);
            // Passing true applies the weather filter of WriteWeatherControls, keeping only
            // placeholders and connected weather values.
            WriteWeatherControls(weatherValues, true);
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteEmbeddedUrlSites(EldalorDocEmbeddedUrlSites embeddedUrlSites)
        {
            m_xmlWriter.WriteStartElement("EmbeddedUrlSites", m_ns);
            // Each site is enumerated directly for its controls, and each control is written only
            // if its type has a token.
            foreach (EldalorDocEmbeddedUrlSite site in embeddedUrlSites)
            {
                WriteEmbeddedUrlSite(site);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteEmbeddedUrlSite(EldalorDocEmbeddedUrlSite site)
        {
            m_xmlWriter.WriteStartElement("EmbeddedUrlSite", m_ns);
            m_xmlWriter.WriteAttributeString("Name", site.Name);
            m_xmlWriter.WriteAttributeString("FunctionName", site.FunctionName);
            // InvariantCulture keeps the count free of locale-specific digit grouping.
            m_xmlWriter.WriteAttributeString("PreferredCountOfVisibleElementsAtOnce", site.PreferredCountOfVisibleElementsAtOnce.ToString(CultureInfo.InvariantCulture));
            foreach (EldalorDocEmbeddedUrlControl control in site)
            {
                WriteEmbeddedUrlControl(control);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteEmbeddedUrlControl(EldalorDocEmbeddedUrlControl control)
        {
            string tmpStr = string.Empty;
            // A control whose Type has no entry in eTypeToTokenMap is dropped entirely.
            if (EldalorDocEmbeddedUrlControl.eTypeToTokenMap.TryGetValue(control.Type, out tmpStr))
            {
                m_xmlWriter.WriteStartElement("EmbeddedUrlControl", m_ns);
                m_xmlWriter.WriteAttributeString("Type", tmpStr);
                m_xmlWriter.WriteAttributeString("Name", control.Name);
                m_xmlWriter.WriteAttributeString("Url", control.Url);

                // Only dynamic images carry the refresh interval and timestamp settings;
                // TimestampSeparator is added only when AddTimestamp is true.
                if (control.Type == EldalorDocEmbeddedUrlControl.eType.DYNAMIC_IMAGE)
                {
                    m_xmlWriter.WriteAttributeString("UpdateIntervalInMillis", control.UpdateIntervalInMillis.ToString(CultureInfo.InvariantCulture));
                    // Written as lowercase "true" or "false", matching the XmlConvert form used
                    // for the other booleans.
                    m_xmlWriter.WriteAttributeString("AddTimestamp", control.AddTimestamp ? "true" : "false");
                    if (control.AddTimestamp)
                    {
                        m_xmlWriter.WriteAttributeString("TimestampSeparator", control.TimestampSeparator);
                    }
                }

                m_xmlWriter.WriteFullEndElement();
            }
        }

        private void WriteStatusSites(EldalorDocStatusSites statusSites)
        {
            m_xmlWriter.WriteStartElement("StatusSites", m_ns);
            foreach (EldalorDocStatusSite site in statusSites)
            {
                WriteStatusSite(site);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteStatusSite(EldalorDocStatusSite site)
        {
            m_xmlWriter.WriteStartElement("StatusSite", m_ns);
            m_xmlWriter.WriteAttributeString("Name", site.Name);
            m_xmlWriter.WriteAttributeString("FunctionName", site.FunctionName);
            // Passing true drops controls without a connection name from status sites.
            WriteControls(site, true);
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteCentralSites(EldalorDocCentralSites centralSites)
        {
            m_xmlWriter.WriteStartElement("CentralSites", m_ns);
            foreach (EldalorDocCentralSite site in centralSites)
            {
                WriteCentralSite(site);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteCentralSite(EldalorDocCentralSite site)
        {
            m_xmlWriter.WriteStartElement("CentralSite", m_ns);
            m_xmlWriter.WriteAttributeString("Name", site.Name);
            m_xmlWriter.WriteAttributeString("FunctionName", site.FunctionName);
            // As with status sites, controls without a connection name are left out.
            WriteControls(site, true);
            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// The three footer columns are written in the order left, center, right, each wrapping its
        /// quick links in a Controls element.
        /// </summary>
        private void WriteFooter(EldalorDocFooter eldalorDocFooter)
        {
            m_xmlWriter.WriteStartElement("Footer", m_ns);

            WriteLeftFooter(eldalorDocFooter.LeftQuickLinks);
            WriteCenterFooter(eldalorDocFooter.CenterQuickLinks);
            WriteRightFooter(eldalorDocFooter.RightQuickLinks);

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteLeftFooter(EldalorDocQuickLinks eldalorDocQuickLinks)
        {
            m_xmlWriter.WriteStartElement("FooterLeft", m_ns);
            WriteQuickLinks(eldalorDocQuickLinks);
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteCenterFooter(EldalorDocQuickLinks eldalorDocQuickLinks)
        {
            m_xmlWriter.WriteStartElement("FooterCenter", m_ns);
            WriteQuickLinks(eldalorDocQuickLinks);
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteRightFooter(EldalorDocQuickLinks eldalorDocQuickLinks)
        {
            m_xmlWriter.WriteStartElement("FooterRight", m_ns);
            WriteQuickLinks(eldalorDocQuickLinks);
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteQuickLinks(EldalorDocContainer ctrlsContainer)
        {
            m_xmlWriter.WriteStartElement("Controls", m_ns);
            foreach (EldalorDocQuickLink eldalorDocQuickLink in ctrlsContainer.Children)
            {
                WriteQuickLink(eldalorDocQuickLink);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// Attributes depend on the exact, case-sensitive Type string: "Sheet" writes Type and
        /// Name, "Function" writes Type, Name and FctType, any other value writes only Type;
        /// display states follow as a child element.
        /// </summary>
        private void WriteQuickLink(EldalorDocQuickLink quickLink)
        {
            m_xmlWriter.WriteStartElement("QuickLink", m_ns);
            m_xmlWriter.WriteAttributeString("Type", quickLink.Type);
            if (quickLink.Type == "Sheet" || quickLink.Type == "Function")
            {
                m_xmlWriter.WriteAttributeString("Name", quickLink.Name);
            }

            if (quickLink.Type == "Function")
            {
                m_xmlWriter.WriteAttributeString("FctType", quickLink.Function);
            }

            WriteCtrlDisplayStates(quickLink.CtrlDisplayStates);

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteHeader(EldalorDocHeader eldalorDocHeader)
        {
            m_xmlWriter.WriteStartElement("Header", m_ns);
            // The three flags use XmlConvert, so they appear as lowercase "true" or "false".
            m_xmlWriter.WriteAttributeString("BackButton", XmlConvert.ToString(eldalorDocHeader.IsBackButtonSelected));
            m_xmlWriter.WriteAttributeString("BackButtonLabel", eldalorDocHeader.BackButtonLabel);
            m_xmlWriter.WriteAttributeString("ShowDate", XmlConvert.ToString(eldalorDocHeader.IsShowDateSelected));
            m_xmlWriter.WriteAttributeString("ShowTime", XmlConvert.ToString(eldalorDocHeader.IsShowTimeSelected));
            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteFavourites(EldalorDocFavourites eldalorDocFavourites)
        {
            m_xmlWriter.WriteStartElement("Favourites", m_ns);
            m_xmlWriter.WriteAttributeString("Name", eldalorDocFavourites.Name);

            // Passing false writes every favourite control, connected or not.
            WriteControls(eldalorDocFavourites, false);

            m_xmlWriter.WriteFullEndElement();
        }

        /// <summary>
        /// FunctionConfs holds function configurations with their display states, separate from the
        /// Functions element used inside rooms.
        /// </summary>
        private void WriteFunctions(EldalorDocFunctions functions)
        {
            m_xmlWriter.WriteStartElement("FunctionConfs", m_ns);
            m_xmlWriter.WriteAttributeString("Name", functions.Name);

            foreach (EldalorDocFunction eldalorFunction in functions.Children)
            {
                WriteFunction(eldalorFunction);
            }

            m_xmlWriter.WriteFullEndElement();
        }

        private void WriteFunction(EldalorDocFunction function)
        {
            m_xmlWriter.WriteStartElement("FunctionConf", m_ns);
            m_xmlWriter.WriteAttributeString("Name", function.Name);
            m_xmlWriter.WriteAttributeString("Type", function.Type);

            // Display states go after Name and Type, since no attribute can follow a child
            // element.
            WriteCtrlDisplayStates(function.CtrlDisplayStates);

            m_xmlWriter.WriteFullEndElement();
        }
    }
}
