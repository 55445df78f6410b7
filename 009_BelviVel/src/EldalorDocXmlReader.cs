/*
 * Reads an exported project XML file into an EldalorDocProject tree with one forward-only
 * XmlReader kept in m_xmlReader, which every Read* method shares and advances. ReadDocument finds
 * the Project element and hands off to ReadProject, which sends each top-level section to its
 * reader. Those readers go down through nested Read loops (buildings, levels, rooms, function
 * groups, controls, display states, connections), and each loop returns on the end tag of its own
 * element or of an enclosing one. Any exception ends the read, is kept in ReadException and makes
 * ReadDocument return null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using log4net;

namespace BelviVel
{
    /// <summary>
    /// This code reads data from exported navigator project.
    /// The way this is done is rather odd; it was derived from the fact that the code ist
    /// already written to serialize the document to xml ... so I used it in the same way but the
    /// other way round, deserializing a document.
    /// 
    /// </summary>
    public class EldalorDocXmlReader : EldalorDocXmlReaderBase
    {
        /// <summary>
        /// Shared by all instances; carries the informational, warning and error messages written
        /// while a document is read.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(EldalorDocXmlReader));

        /// <summary>
        /// Builds the Project and perhaps namespace specific f.i. fingerprints
        /// </summary>
        /// <returns></returns>
        public virtual EldalorDocProject GenerateProject()
        {
            // The base version starts from a project with an empty name. Whatever this returns is
            // the object that ReadDocument fills and hands back, so an override can supply a
            // prepared project.
            return new EldalorDocProject(System.String.Empty);
        }

        public EldalorDocXmlReader(string xsdSchemaPath, string filePath)
            : base(xsdSchemaPath, filePath)
        {
            // This constructor runs before the body of any derived constructor, so an override of
            // GenerateProject called here cannot rely on fields that such a body sets. The
            // attribute-reader map has to be complete before ReadDocument reaches its first
            // control.
            m_docProject = GenerateProject();
            FillControlTypeToReadFctMap();
        }

        private void FillControlTypeToReadFctMap()
        {
            // One attribute reader per control class. The key is the exact runtime type, so a
            // class derived from one of these needs its own entry. Dictionary.Add throws if the
            // same type is registered twice.
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocSwitch), ReadSwitchAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocControlMode), ReadControlModeAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocDimmer), ReadDimmerAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocSlatBlind), ReadSlatBlindAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocBasicRefValue), ReadBasicRefValueAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocMultiReadOnly), ReadMultiReadOnlyAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocBlindControl), ReadBlindControlAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocBasicRefValueOffset), ReadBasicRefValueOffsetAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocColourControl), ReadColourControlAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocTunableWhiteControl), ReadTunableWhiteControlAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocDimmerKnob), ReadDimmerKnobAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocWeatherAnalogValue), ReadWeatherAnalogValueAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocWeatherBinaryValue), ReadWeatherBinaryValueAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocWeatherPlaceholder), ReadWeatherPlaceholderAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocAnalogDisplayControl), ReadAnalogDisplayControlAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocColourDisplay), ReadColourDisplayControlAttributes);
            m_ControlTypeToReadFctMap.Add(typeof(EldalorDocControlModeSwitchOver), ReadControlModeSwitchOverControlAttributes);
        }

        /// <summary>
        /// Read the document
        /// </summary>
        /// <returns>A EldalorDocProject</returns>
        public EldalorDocProject ReadDocument()
        {
            // ReadException is already set when the base could not prepare the schema. In that
            // case the file is never opened, and the project from GenerateProject is returned
            // without anything from the document in it.
            if (ReadException != null)
            {
                log.Info("Could not load document because xml-schema could not be created.");
                return m_docProject;
            }

            XmlNodeType nType;
            try
            {
                // The reader is built from m_filePath with the base's settings and stored in the
                // shared field so that every Read* helper advances the same reader. The using
                // block disposes it when the read ends, whether by return or by exception.
                using (m_xmlReader = XmlReader.Create(m_filePath, m_xmlReaderSettings))
                {
                    // Now do the job for realz.
                    while (m_xmlReader.Read())
                    {
                        ShowXml();
                        nType = m_xmlReader.NodeType;
                        // Only a Project element starts the real read; the declaration, comments
                        // and other nodes before it are passed over. ReadProject normally returns
                        // while standing on the Project end tag, and the next check sees that same
                        // node and leaves this loop.
                        if (nType == XmlNodeType.Element && m_xmlReader.Name == "Project")
                        {
                            ReadProject();
                        }
                        if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Project")
                        {
                            break;
                        }
                    }
                    return m_docProject;
                }
            }
            catch (System.Exception xe)
            {
                // Every failure during the read ends up here, for example the exception for an
                // unknown namespace in ReadProject or a FormatException from a numeric attribute.
                // The exception is kept in ReadException for the caller and the partly built
                // project is dropped, so the method returns null.
                ReadException = xe;
                if (m_xmlReader != null)
                {
                    // LocalName gives the node the reader stood on when the failure happened. The
                    // file name is used only when no reader was ever assigned.
                    log.Error("Error reading " + m_xmlReader.LocalName, xe);
                } else {
                    log.Error("Error reading " + m_filePath, xe);
                }
                m_docProject = null;
            }
            return m_docProject;
        }

        #region stuff for generic design interpretation
        /// <summary>
        /// Filled once by FillControlTypeToReadFctMap and looked up by
        /// ReadControlTypeSpecificAttributes for each control read. Each value is a delegate bound
        /// to this instance that points at one of the Read*Attributes methods below.
        /// </summary>
        private IDictionary<System.Type, ReadControlAttributesDelegate> m_ControlTypeToReadFctMap = new System.Collections.Generic.Dictionary<System.Type, ReadControlAttributesDelegate>();
        /// <summary>
        /// A reader receives the control its container has just created, plus the element's
        /// attributes as a name-to-value dictionary, and casts the control to its concrete class.
        /// </summary>
        private delegate void ReadControlAttributesDelegate(EldalorDocControl control, System.Collections.Generic.IDictionary<string, string> attributes);
        #endregion

        #region IEldalorDocReader Members

        protected void ReadProjectInfo()
        {
            // SettingProjectInfo comes from the base class. Its result replaces the project's Info
            // as a whole each time a ProjectInfo element is met.
            m_docProject.Info = SettingProjectInfo();
        }


        private void ReadProject()
        {
            // The reader stands on the Project element here, so GetAttribute reads its attributes
            // without moving the reader. Curly braces are stripped before the Guid is built, so
            // "{…}" and the bare form give the same GUID.
            String strGuid = m_xmlReader.GetAttribute("Id");
            if (strGuid != String.Empty)
            {
                strGuid = strGuid.Replace("{", "");
                strGuid = strGuid.Replace("}", "");
                m_docProject.GUID = new System.Guid(strGuid);
            }
            string strVersion = m_xmlReader.GetAttribute("Version");
            // A Version attribute that is present but empty leaves the project's Version as it
            // was.
            if (strVersion != String.Empty)
            {
                m_docProject.Version = strVersion;
            }

            // GetAttribute("xmlns") returns the Project element's default namespace declaration. A
            // namespace that IsKnownNavigatorXmlNamespace rejects raises an exception, which
            // ReadDocument catches, so the whole read yields null.
            string xmlNs = m_xmlReader.GetAttribute("xmlns"); // namespace
            if (!IsKnownNavigatorXmlNamespace(xmlNs))
            {
                string errMsg = String.Format(EldalorNavDocDefaultValues.unknownXmlSchema, xmlNs);
                throw new Exception(errMsg);
            }

            // Reads the children of Project in document order and passes each known section to its
            // reader. Each section reader returns with the reader on that section's end tag, so
            // the next Read here moves on to the following sibling.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    // Some readers loop until their own end tag: GroupRanges,
                    // TimeSwitchConfigurations, CsChartsConfigurations and
                    // StoreSceneConfigurations. These sections are entered only when not empty. An
                    // empty element such as <GroupRanges/> produces no EndElement node, so such a
                    // loop would run on into later sections.
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "ProjectInfo")
                        {
                            ReadProjectInfo();
                        }
                        else if (m_xmlReader.Name == "GroupRanges" && !m_xmlReader.IsEmptyElement)
                        {
                            ReadGroupRanges();
                        }
                        else if (m_xmlReader.Name == "TimeSwitchConfigurations" && !m_xmlReader.IsEmptyElement)
                        {
                            ReadTimeSwitchConfigurations();
                        }
                        else if (m_xmlReader.Name == "CsChartsConfigurations" && !m_xmlReader.IsEmptyElement)
                        {
                            ReadCsChartsConfigurations();
                        }
                        else if (m_xmlReader.Name == "StoreSceneConfigurations" && !m_xmlReader.IsEmptyElement)
                        {
                            ReadStoreSceneConfigurations();
                        }
                        else if (m_xmlReader.Name == "ProjectSettings")
                        {
                            ReadProjectSettings();
                        }
                        else if (m_xmlReader.Name == "SheetConfiguration")
                        {
                            ReadSheetConfiguration();
                        }
                        else if (m_xmlReader.Name == "TimeSwitchControls")
                        {
                            // The control sections TimeSwitchControls, CsChartControls,
                            // StoreSceneControls and WeatherValues fill collections the project
                            // already owns. Each of their readers looks for a Controls child and
                            // returns on the section's end tag.
                            ReadTimeSwitches(m_docProject.TimeSwitches);
                        }
                        else if (m_xmlReader.Name == "CsChartControls")
                        {
                            ReadCsCharts(m_docProject.Charts);
                        }
                        else if (m_xmlReader.Name == "StoreSceneControls")
                        {
                            ReadStoreScenes(m_docProject.StoreScenes);
                        }
                        else if (m_xmlReader.Name == "WeatherValues")
                        {
                            ReadWeatherValues(m_docProject.WeatherValues);
                        }
                        else if (m_xmlReader.Name == "EmbeddedUrlSites")
                        {
                            ReadEmbeddedUrlSites(m_docProject.EmbeddedUrlSites);
                        }
                        else if (m_xmlReader.Name == "StatusSites")
                        {
                            ReadStatusSites(m_docProject.StatusSites);
                        }
                        else if (m_xmlReader.Name == "CentralSites")
                        {
                            ReadCentralSites(m_docProject.CentralSites);
                        }
                        else if (m_xmlReader.Name == "Buildings")
                        {
                            ReadBuildings();
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Buildings") /* yes, check the plural ... in all other cases we are using the plural to stop reading */
                        {
                            return;
                        }
                        // The end of Project returns to ReadDocument, which sees the same end tag
                        // and leaves its own loop.
                        if (m_xmlReader.Name == "Project")
                        {
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// CsChart-Configuration
        /// </summary>
        private void ReadCsChartsConfigurations()
        {
            // Configurations are not created here. Each CsChartConfiguration element is looked up
            // by its Number through GetConfigurationByNumber. The configuration variable keeps the
            // current match, so the Connection and KnxGaConnection elements that follow are added
            // to its Connections.
            EldalorDocCsChartsConfigurations csChartsConfigurations = m_docProject.CsChartsConfigurations;
            EldalorDocCsChartConfiguration configuration = null;
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (m_xmlReader.Name)
                        {
                            case "CsChartConfiguration":
                                {
                                    int configNr = 0;
                                    string configName = string.Empty;
                                    string connectionName = string.Empty;

                                    // ReadAttributes leaves the reader on an attribute node. The
                                    // loop's next Read still moves on to the node after this
                                    // element.
                                    IDictionary<string, string> attributes = ReadAttributes();
                                    bool succeed = ReadCsChartConfigurationAttributes(attributes, out configNr, out configName, out connectionName);
                                    if (succeed)
                                    {
                                        configuration = csChartsConfigurations.GetConfigurationByNumber(configNr);
                                        // This break leaves only the inner switch. configuration
                                        // is now null, so the Connection and KnxGaConnection
                                        // children of this element are skipped until the next
                                        // CsChartConfiguration.
                                        if (configuration == null)
                                        {
                                            break;
                                        }
                                        configuration.Number = configNr;
                                        configuration.Name = configName;
                                        configuration.IsActive = true;
                                        // this connection is used by every Chart using this CsChartConfiguration
                                        if (attributes.ContainsKey("MainGroup"))
                                        {
                                            // A MainGroup attribute on the configuration element
                                            // itself describes a group-address connection. The
                                            // same attribute dictionary is reused to build it, and
                                            // it is created only when MainGroup, MiddleGroup,
                                            // SubGroup and Attribute are all valid.
                                            this._CreateAndReadAttributes_KnxGaConnection(attributes, configuration.Connections);
                                        }
                                        configuration.ConnectionName = connectionName;
                                    }
                                    else
                                    {
                                        // Reached when Number, Name or Connection is missing, or
                                        // when Number does not parse. Example: Number="3"
                                        // Name="Main" without Connection gives configNr 3 and a
                                        // name, so configuration 3 is still activated but its
                                        // ConnectionName is not set. An unparsable Number yields
                                        // 0, and nothing is activated.
                                        if (configNr > 0 && !string.IsNullOrEmpty(configName))
                                        // this is a ELDALOR-1476 legacy project - so we have to set up an configuration which is active
                                        {
                                            configuration = csChartsConfigurations.GetConfigurationByNumber(configNr);
                                            if (configuration == null)
                                            {
                                                break;
                                            }
                                            configuration.Number = configNr;
                                            configuration.Name = configName;
                                            configuration.IsActive = true;
                                        }
                                    }
                                }
                                break;
                            case "Connection":
                                // Connection and KnxGaConnection children go to the most recently
                                // matched configuration. Without a current match they are skipped.
                                if (configuration != null)
                                {
                                    ReadConnection(configuration.Connections);
                                }
                                break;
                            case "KnxGaConnection":
                                if (configuration != null)
                                {
                                    ReadKnxGaConnection(configuration.Connections);
                                }
                                break;
                        }
                        break;
                }
                ShowXml();
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "CsChartsConfigurations")
                {
                    return;
                }
            }
        }


        /// <summary>
        /// Returns true only when Number parses as an int and both Name and Connection are present
        /// and non-empty. The out values are filled even on failure, so the caller can still use a
        /// parsed Number and Name. TryGetValue resets its out argument to null when the key is
        /// missing, so name and connection can come back null rather than empty.
        /// </summary>
        private bool ReadCsChartConfigurationAttributes(IDictionary<String, String> attributes, out int number, out string name, out string connection)
        {
            bool retVal = true;

            number = 0;
            name = String.Empty;
            connection = String.Empty;

            attributes.TryGetValue("Name", out name);
            attributes.TryGetValue("Connection", out connection);

            string strNumber = String.Empty;
            if (attributes.TryGetValue("Number", out strNumber))
            {
                retVal = int.TryParse(strNumber, out number);
            }
            else
            {
                retVal = false;
            }
            return retVal && !String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(connection);
        }

        private void ReadStoreSceneConfigurations()
        {
            EldalorDocStoreSceneConfigurations storeSceneConfigurations = m_docProject.StoreSceneConfigurations;
            EldalorDocStoreSceneConfiguration configuration = null;
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (m_xmlReader.Name)
                        {
                            case "StoreSceneConfiguration":
                                // Unlike the chart configurations, each StoreSceneConfiguration
                                // element creates a new child of the project's collection, and
                                // ReadConfigurationAttribute then copies its Name and Connection
                                // onto it. Channels and Connections that follow belong to this
                                // newest configuration.
                                configuration = storeSceneConfigurations.CreateChild(string.Empty) as EldalorDocStoreSceneConfiguration;
                                ReadConfigurationAttribute(configuration);
                                break;
                            case "Channels":
                                // The emptiness check matters because ReadChannels and
                                // ReadConnections read on until an end tag that an empty element
                                // never produces.
                                if (configuration != null && !m_xmlReader.IsEmptyElement)
                                {
                                    ReadChannels(configuration);
                                }
                                break;
                            case "Connections":
                                if (configuration != null && !m_xmlReader.IsEmptyElement)
                                {
                                    ReadConnections(configuration);
                                }
                                break;
                        }
                        break;
                }
                ShowXml();
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "StoreSceneConfigurations")
                {
                    return;
                }
            }
        }
        private void ReadGroupRanges()
        {
            // Builds a three-level tree. Each MainGroupRange becomes a child of the project's
            // GroupRanges, each MiddleGroupRange becomes a child of its main range, and each
            // GroupAddress becomes a child of its middle range.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (m_xmlReader.Name)
                        {
                            case "MainGroupRange":
                                ReadMainGroupRanges();
                                break;
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "GroupRanges")
                {
                    return;
                }
            }
        }
        private void ReadMainGroupRanges()
        {
            // we are already at MainGroupRange-Element ...
            bool isEmptyElement = m_xmlReader.IsEmptyElement;

            // The emptiness flag above is taken first because ReadGroupRangeAttributes leaves the
            // reader on an attribute node, where IsEmptyElement reads false. An empty
            // <MainGroupRange .../> still gets its range created but skips the child loop, since
            // it has no end tag to stop on.
            EldalorDocGroupRanges topGroupRange = m_docProject.GroupRanges;
            EldalorDocGroupRange mainGroupRange = topGroupRange.CreateChild(string.Empty) as EldalorDocGroupRange;
            ReadGroupRangeAttributes(mainGroupRange);

            if (!isEmptyElement)
            {
                while (m_xmlReader.Read())
                {
                    ShowXml();
                    switch (m_xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (m_xmlReader.Name)
                            {
                                case "MiddleGroupRange":
                                    ReadMiddleGroupRanges(mainGroupRange);
                                    break;
                            }
                            break;
                    }
                    if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "MainGroupRange")
                    {
                        return;
                    }
                }
            }
        }

        private void ReadMiddleGroupRanges(EldalorDocGroupRange mainGroupRange)
        {
            // we are already at MiddleGroupRange-Element ...
            bool isEmptyElement = m_xmlReader.IsEmptyElement;

            // Same pattern one level down: the flag is captured first, then the middle range is
            // created under its main range, and its GroupAddress children are added to it.
            EldalorDocGroupRange middleGroupRange = mainGroupRange.CreateChild(string.Empty) as EldalorDocGroupRange;
            ReadGroupRangeAttributes(middleGroupRange);

            if (!isEmptyElement)
            {
                while (m_xmlReader.Read())
                {
                    ShowXml();
                    switch (m_xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (m_xmlReader.Name)
                            {
                                case "GroupAddress":
                                    // A GroupAddress has no children of its own, so only its
                                    // attributes are read before the loop moves on to the next
                                    // node.
                                    EldalorDocGroupAddress groupAddress = middleGroupRange.CreateChild(string.Empty) as EldalorDocGroupAddress;
                                    ReadGroupAddressAttributes(groupAddress);
                                    break;
                            }
                            break;
                    }
                    if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "MiddleGroupRange")
                    {
                        return;
                    }
                }
            }
        }

        private void ReadGroupRangeAttributes(EldalorDocGroupRange groupRange)
        {
            if (groupRange == null)
            {
                return;
            }
            // Walks the attributes with MoveToFirstAttribute and MoveToNextAttribute. Names other
            // than Name, Desc and Address are ignored.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string name = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    switch (name)
                    {
                        case "Name":
                            groupRange.Name = val;
                            break;
                        case "Desc":
                            groupRange.Description = val;
                            break;
                        case "Address":
                            try
                            {
                                // Address is parsed with the invariant culture. A value that is
                                // not a non-negative 32-bit integer, such as "-1" or "abc",
                                // throws, the exception is swallowed, and Address keeps its
                                // previous value.
                                groupRange.Address = Convert.ToUInt32(val, CultureInfo.InvariantCulture);
                            }
                            catch (System.Exception)
                            { 
                                //do nothing ... 
                            }
                            break;

                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
        }

        private void ReadGroupAddressAttributes(EldalorDocGroupAddress groupAddress)
        {
            if (groupAddress == null)
            {
                return;
            }
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string name = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    switch (name)
                    {
                        case "Name":
                            groupAddress.Name = val;
                            break;
                        case "Desc":
                            groupAddress.Description = val;
                            break;
                        case "Address":
                            // Here a bad Address is not caught. The FormatException or
                            // OverflowException ends the whole read, and ReadDocument returns
                            // null.
                            groupAddress.Address = Convert.ToUInt32(val, CultureInfo.InvariantCulture);
                            break;
                        case "Type":
                            groupAddress.Type = val;
                            break;
                        case "SubType":
                            groupAddress.SubType = val;
                            break;
                        case "DecimalPlaces":
                            uint decimalPlaces = 0;
                            // Inside a do-while, continue jumps to the MoveToNextAttribute
                            // condition. A DecimalPlaces value that is not an unsigned integer,
                            // for example "-2", is therefore skipped and the property keeps its
                            // value.
                            if (!uint.TryParse(val, out decimalPlaces))
                            {
                                continue;
                            }
                            groupAddress.DecimalPlaces = decimalPlaces;
                            break;
                        case "AccessRights":
                            // Only the case-sensitive tokens "r", "w" and "rw" are kept. Anything
                            // else, such as "R" or "wr", sets AccessRights to the empty string.
                            switch (val)
                            {
                                case "r":
                                case "w":
                                case "rw":
                                    groupAddress.AccessRights = val;
                                    break;
                                default:
                                    groupAddress.AccessRights = System.String.Empty;
                                    break;
                            }
                            break;
                        case "Source":
                            EldalorDocGroupAddress.eSource estate = EldalorDocGroupAddress.eSource.USER;
                            // The token is looked up in the class's token map. An unknown token
                            // skips to the next attribute, so Source keeps its current value.
                            if (!EldalorDocGroupAddress.tokenToESourceMap.TryGetValue(val, out estate))
                            {
                                continue;
                            }
                            groupAddress.Source = estate;
                            break;
                        case "SymbolicConnection":
                            groupAddress.SymbolicConnection = val;
                            break;
                        case "AutoName":
                            // AutoName can only be switched on here. "True" or "TRUE" lower-case
                            // to "true" and set it; "false" or any other text leaves the property
                            // as it was.
                            if (val.ToLowerInvariant() == "true")
                            {
                                groupAddress.AutoName = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
        }

        
        private void ReadTimeSwitchConfigurations()
        {
            EldalorDocTimeSwitchConfigurations timeSwitchConfigurations = m_docProject.TimeSwitchConfigurations;
            EldalorDocTimeSwitchConfiguration configuration = null;
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (m_xmlReader.Name)
                        {
                            case "TimeSwitchConfiguration":
                                // Each TimeSwitchConfiguration element creates a new
                                // configuration, just as in the store-scene reader. Its Channels
                                // and Connections children are read into it when they are not
                                // empty.
                                configuration = timeSwitchConfigurations.CreateChild(string.Empty) as EldalorDocTimeSwitchConfiguration;
                                ReadConfigurationAttribute(configuration);
                                break;
                            case "Channels":
                                if (configuration != null && !m_xmlReader.IsEmptyElement)
                                {
                                    ReadChannels(configuration);
                                }
                                break;
                            case "Connections":
                                if (configuration != null && !m_xmlReader.IsEmptyElement)
                                {
                                    ReadConnections(configuration);
                                }
                                break;
                        }
                        break;
                }
                ShowXml();
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "TimeSwitchConfigurations")
                {
                    return;
                }
            }
        }

        private void ReadChannels(EldalorDocGenericConnectionChannelConf configuration)
        {
            // Counts only the KnxGaConnection elements of the current channel; plain Connection
            // elements are handled on the spot instead. The count decides how ConnectionName is
            // built at the channel's end tag and is reset there.
            int connectionCount = 0;
            EldalorDocChannel channel = null;
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Channel")
                        {
                            // A Channel whose Number matches none of the configuration's channels
                            // gets a channel of its own, outside the configuration, so its
                            // connections are read and left out.
                            channel = ReadChannel(configuration) ?? new EldalorDocChannel();
                        }
                        else if (m_xmlReader.Name == "Connection")
                        {
                            // A Connection or KnxGaConnection that appears before any Channel
                            // leaves channel null and throws here. ReadDocument then catches it
                            // and returns null.
                            ReadConnection(channel.Connections);
                            // After each Connection, the channel's ConnectionName follows the
                            // first child in its Connections. A channel with several Connection
                            // elements therefore keeps the first one's name.
                            if (channel.Connections.Children.Count > 0)
                            {
                                channel.ConnectionName = channel.Connections.Children[0].Name;
                            }
                        }
                        else if (m_xmlReader.Name == "KnxGaConnection")
                        {
                            ReadKnxGaConnection(channel.Connections);
                            ++connectionCount;
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Channel")
                {
                    // workaround für ELDALOR-1472
                    if (connectionCount == 1)
                    {
                        channel.ConnectionName = channel.Connections.Children[0].Name;
                    }
                    else if (connectionCount == 2)
                    {
                        // With two, the child whose ConnectionAttribute is "status" is the on/off
                        // connection, and the first child with any other attribute is the value
                        // connection. Example: V (attribute "value") and S (attribute "status")
                        // give "V|S". If either is missing, or there are three or more, the name
                        // is left unchanged.
                        EldalorDocKnxGaConnection onoffConnection = channel.Connections.GetConnectionByAttribute("status");
                        EldalorDocKnxGaConnection valueConnection = null;

                        foreach (EldalorDocKnxGaConnection connection in channel.Connections.Children)
                        {
                            if (connection.ConnectionAttribute != "status")
                            {
                                valueConnection = connection;
                                break;
                            }
                        }

                        if (onoffConnection != null && valueConnection != null)
                        {
                            channel.ConnectionName = valueConnection.Name + "|" + onoffConnection.Name;
                        }
                    }
                    connectionCount = 0;
                }
                // Returning on the Channels end tag lets the caller's next Read move past it.
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Channels")
                {
                    return;
                }
            }
        }

        private EldalorDocChannel ReadChannel(EldalorDocGenericConnectionChannelConf configuration)
        {
            // Channels are looked up, not created. The method returns the configuration's existing
            // channel with the element's Number, or null when Number is missing, does not parse or
            // matches nothing, or when configuration is null.
            EldalorDocChannel channel = null;
            bool active = true;

            if (m_xmlReader.MoveToFirstAttribute() && configuration != null)
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (attrName == "Number")
                    {
                        int nr = 0;
                        if (System.Int32.TryParse(val, out nr))
                        {
                            channel = configuration.GetChannelByNumber(nr);
                        }
                    }
                    else if (attrName == "Active")
                    {
                        // Active is held in a local because it can come before Number in the
                        // attribute list, and it is applied only to a channel that was found.
                        // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and throws on
                        // anything else. When the attribute is absent, the channel is set active.
                        active = XmlConvert.ToBoolean(val);
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
            if (channel != null)
            {
                channel.Active = active;
            }
            return channel;
        }

        private void ReadConfigurationAttribute(EldalorDocGenericConnectionChannelConf configuration)
        {
            if (configuration == null)
            {
                return;
            }
            // Copies Name and Connection from the element's attributes into the configuration;
            // other attributes are ignored.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    switch (attrName)
                    {
                        case "Name":
                            configuration.Name = val;
                            break;
                        case "Connection":
                            configuration.Connection = val;
                            break;
                        default:
                            break;
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
        }

        private void ReadProjectSettings()
        {
            // Taken before moving onto the attributes, because IsEmptyElement reads false on an
            // attribute node. An empty <ProjectSettings .../> returns right after its attributes,
            // since it has no end tag for the loop below to stop on.
            bool isEmptyElement = m_xmlReader.IsEmptyElement;

            //attributes
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (attrName == "Font")
                    {
                        m_docProject.Settings.Font = val;
                    }
                    else if (attrName == "DefaultConnectionType")
                    {
                        // ELDALOR-1458 Backward compatibility
                        m_docProject.Settings.DefaultConnectionType = EldalorDocConnection.eConnectionType.Symbolic;
                        // Only the exact lower-case text "direct" selects Direct; any other value,
                        // such as "Direct" or "symbolic", gives Symbolic. Without the attribute,
                        // the setting is not touched.
                        if (val == "direct")
                        {
                            m_docProject.Settings.DefaultConnectionType = EldalorDocConnection.eConnectionType.Direct;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
            if (isEmptyElement)
            {
                return;
            }
            while (m_xmlReader.Read())
            {
                ShowXml();
                // elements
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "PlaceholderSiteText")
                        {
                            // ReadString leaves the reader on the end tag of PlaceholderSiteText;
                            // the loop then reads on to the end of ProjectSettings.
                            m_docProject.Settings.PlaceholderSiteText = m_xmlReader.ReadString();
                        }
                        break;
                    default:
                        break;
                }
                // The method stops at the end of ProjectSettings, with or without a
                // PlaceholderSiteText in it.
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "ProjectSettings")
                {
                    return;
                }
            }
        }

        private void ReadBuildings()
        {
            // Each non-empty Building element is read by ReadBuilding. An empty <Building .../> is
            // passed over and creates no building.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Building")
                        {
                            if (!m_xmlReader.IsEmptyElement)
                            {
                                ReadBuilding();
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Buildings")
                        {
                            //leave this while loop
                            return;
                        }
                        if (m_xmlReader.Name == "Project")
                        {
                            //leave this method
                            return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Enthält Base für alle Funktionen, sowie Header und Footer
        /// </summary>
        private void ReadSheetConfiguration()
        {
            // Works on the sheet configuration the project already holds. The Header attributes,
            // the FunctionConfs list, the Favourites controls and the Footer areas are read into
            // it in whatever order they appear, up to the SheetConfiguration end tag.
            EldalorDocSheetConfiguration sheetConf = m_docProject.SheetConfiguartion;

            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Header")
                        {
                            ReadHeader(sheetConf.Header);
                        }
                        else if (m_xmlReader.Name == "FunctionConfs" && !m_xmlReader.IsEmptyElement)
                        {
                            // Entered only when not empty, because ReadFunctions reads on looking
                            // for a FunctionConfs end tag.
                            ReadFunctions(sheetConf);
                        }
                        else if (m_xmlReader.Name == "Favourites")
                        {
                            ReadFavourites(sheetConf);
                        }
                        else if (m_xmlReader.Name == "Footer")
                        {
                            ReadFooter(sheetConf.Footer);
                        }
                        break;
                }
                ShowXml();
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "SheetConfiguration")
                {
                    break;
                }
            }
            m_docProject.SheetConfiguartion = sheetConf;
        }
        /// <summary>
        /// Beschreibung der CSCharts
        /// </summary>
        private void ReadCsCharts(EldalorDocCsCharts eldalorDocCsCharts)
        {
            // The Controls child holds the chart controls. ReadControls adds each one to the
            // charts collection and returns on the Controls end tag, and this loop then waits for
            // the CsChartControls end tag.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Controls")
                        {
                            ReadControls(eldalorDocCsCharts);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "CsChartControls")
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Beschreibung der TimeSwitches
        /// </summary>
        private void ReadTimeSwitches(EldalorDocTimeSwitches eldalorDocTimeSwitches)
        {
            // Same shape as the chart reader: the time-switch controls under Controls go into the
            // project's time-switch collection until TimeSwitchControls ends.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Controls")
                        {
                            ReadControls(eldalorDocTimeSwitches);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "TimeSwitchControls")
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Beschreibung der StoreScenes
        /// </summary>
        private void ReadStoreScenes(EldalorDocStoreScenes eldalorDocStoreScenes)
        {
            // Store-scene controls under Controls go into the project's store-scene collection
            // until StoreSceneControls ends.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Controls")
                        {
                            ReadControls(eldalorDocStoreScenes);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "StoreSceneControls")
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Beschreibung der WeatherValues
        /// </summary>
        private void ReadWeatherValues(EldalorDocWeatherValues eldalorDocWeatherValues)
        {
            // Weather controls are read into the project's weather collection. ReadControls also
            // stops on the WeatherValues end tag, which is then caught here as well.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Controls")
                        {
                            ReadControls(eldalorDocWeatherValues);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "WeatherValues")
                {
                    return;
                }
            }
        }

        private void ReadEmbeddedUrlSites(EldalorDocEmbeddedUrlSites sites)
        {
            // Each EmbeddedUrlSite element is handed to ReadEmbeddedUrlSite; other nodes are
            // passed over until the EmbeddedUrlSites end tag.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "EmbeddedUrlSite")
                        {
                            ReadEmbeddedUrlSite(sites);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "EmbeddedUrlSites")
                {
                    return;
                }
            }
        }

        private void ReadEmbeddedUrlSite(EldalorDocEmbeddedUrlSites sites)
        {
            // Taken before ReadAttributes, which leaves the reader on an attribute node where
            // IsEmptyElement reads false. An empty site element still has its attributes applied
            // but skips the child loop, since it has no end tag to stop it.
            bool isEmptyElement = m_xmlReader.IsEmptyElement;

            IDictionary<string, string> attributes = ReadAttributes();
            string functionName = String.Empty;
            EldalorDocEmbeddedUrlSite embeddedUrlSite = null;

            // A site without a FunctionName attribute is skipped, attributes and children alike.
            // With one, the existing site for that function is reused, and only when none exists
            // is a new unnamed child created.
            if (attributes.TryGetValue("FunctionName", out functionName))
            {
                embeddedUrlSite = sites.GetSiteByFunctionName(functionName);

                if (embeddedUrlSite == null)
                {
                    embeddedUrlSite = sites.CreateChild(string.Empty) as EldalorDocEmbeddedUrlSite;
                }

                string strPreferredCountOfVisibleElementsAtOnce = "1";
                // When the attribute is missing, TryGetValue overwrites the local with null, and
                // TryParse of null fails, so the site keeps its current count. "3" sets 3, while
                // text such as "-1" or "two" is ignored.
                attributes.TryGetValue("PreferredCountOfVisibleElementsAtOnce", out strPreferredCountOfVisibleElementsAtOnce);
                
                UInt32 preferredCountOfVisibleElementsAtOnce = 1;
                if (UInt32.TryParse(strPreferredCountOfVisibleElementsAtOnce , out preferredCountOfVisibleElementsAtOnce))
                {
                    embeddedUrlSite.PreferredCountOfVisibleElementsAtOnce = preferredCountOfVisibleElementsAtOnce ;
                }

                if (!isEmptyElement)
                {
                    while (m_xmlReader.Read())
                    {
                        ShowXml();
                        switch (m_xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (m_xmlReader.Name == "EmbeddedUrlControl")
                                {
                                    // ELDALOR-1188
                                    ReadEmbeddedUrlControl(embeddedUrlSite );
                                }
                                break;
                        }
                        if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "EmbeddedUrlSite")
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void ReadEmbeddedUrlControl(EldalorDocEmbeddedUrlSite site)
        {
            // A control is created only when Type, Name and Url are all present and Type is a
            // known token; otherwise the element has no effect. The timing attributes below apply
            // only to the dynamic-image type.
            IDictionary<string, string> attributes = ReadAttributes();
            string type = String.Empty;
            string name = String.Empty;
            string url = String.Empty;

            if (attributes.TryGetValue("Type", out type) && attributes.TryGetValue("Name", out name) && attributes.TryGetValue("Url", out url))
            {
                EldalorDocEmbeddedUrlControl.eType eType = EldalorDocEmbeddedUrlControl.eType.EMBEDDED_URL;
                if (EldalorDocEmbeddedUrlControl.tokenToETypeMap.TryGetValue(type, out eType))
                {
                    EldalorDocEmbeddedUrlControl control = site.CreateChild(name) as EldalorDocEmbeddedUrlControl;
                    control.Type = eType;
                    control.Url = url;
                    if (eType == EldalorDocEmbeddedUrlControl.eType.DYNAMIC_IMAGE)
                    {
                        string stringUpdateIntervallInMillis = "1000";
                        attributes.TryGetValue("UpdateIntervalInMillis", out stringUpdateIntervallInMillis);

                        string stringAddTimestamp = "true";
                        attributes.TryGetValue("AddTimestamp", out stringAddTimestamp);

                        string sTimestampSeparator = "?";
                        attributes.TryGetValue("TimestampSeparator", out sTimestampSeparator);
                        
                        // A missing or non-numeric UpdateIntervalInMillis leaves the control's
                        // interval untouched; "500" sets 500.
                        UInt32 updateIntervallInMillis = 1000;
                        if (UInt32.TryParse(stringUpdateIntervallInMillis, out updateIntervallInMillis))
                        {
                            control.UpdateIntervalInMillis = updateIntervallInMillis;
                        }

                        // AddTimestamp is true only for the exact text "true". "True", "1" or a
                        // missing attribute all give false.
                        control.AddTimestamp = stringAddTimestamp == "true" ? true : false;
                        control.TimestampSeparator = sTimestampSeparator;
                    }
                }
            }
        }

        private void ReadStatusSites(EldalorDocStatusSites sites)
        {
            // Each StatusSite element is passed to ReadStatusSite until the StatusSites end tag.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "StatusSite")
                        {
                            ReadStatusSite(sites);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "StatusSites")
                {
                    return;
                }
            }
        }

        private void ReadStatusSite(EldalorDocStatusSites sites)
        {
            // Captured before ReadAttributes moves the reader onto an attribute node, where
            // IsEmptyElement would read false.
            bool isEmptyElement = m_xmlReader.IsEmptyElement;

            IDictionary<string, string> attributes = ReadAttributes();
            string functionName = String.Empty;
            
            EldalorDocStatusSite site = null;

            // Sites are matched by FunctionName. An existing site is reused and filled with
            // further controls; a new unnamed site is created only when none matches. An element
            // without FunctionName is skipped.
            if (attributes.TryGetValue("FunctionName", out functionName))
            {
                site = sites.GetSiteByFunctionName(functionName);

                if (site == null)
                {
                    site = sites.CreateChild(string.Empty) as EldalorDocStatusSite;
                }

                if (!isEmptyElement)
                {
                    while (m_xmlReader.Read())
                    {
                        ShowXml();
                        switch (m_xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (m_xmlReader.Name == "Controls")
                                {
                                    ReadControls(site);
                                }
                                break;
                        }
                        if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "StatusSite")
                        {
                            return;
                        }
                    }
                }
            }
        }


        private void ReadCentralSites(EldalorDocCentralSites sites)
        {
            // Each CentralSite element is passed to ReadCentralSite until the CentralSites end
            // tag.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "CentralSite")
                        {
                            ReadCentralSite(sites);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "CentralSites")
                {
                    return;
                }
            }
        }


        private void ReadCentralSite(EldalorDocCentralSites sites)
        {
            // Same pattern as the status sites: the flag is taken before the attributes, a site is
            // reused or created by FunctionName, and its Controls are read into it.
            bool isEmptyElement = m_xmlReader.IsEmptyElement;

            IDictionary<string, string> attributes = ReadAttributes();
            string functionName = String.Empty;
            EldalorDocCentralSite site = null;

            if (attributes.TryGetValue("FunctionName", out functionName))
            {
                site = sites.GetSiteByFunctionName(functionName);

                if (site == null)
                {
                    site = sites.CreateChild(string.Empty) as EldalorDocCentralSite;
                }

                if (!isEmptyElement)
                {
                    while (m_xmlReader.Read())
                    {
                        ShowXml();
                        switch (m_xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (m_xmlReader.Name == "Controls")
                                {
                                    ReadControls(site);
                                }
                                break;
                        }
                        if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "CentralSite")
                        {
                            return;
                        }
                    }
                }
            }
        }

        private void ReadFooter(EldalorDocFooter footer)
        {
            // The element name FooterLeft, FooterCenter or FooterRight is passed on as the area,
            // so every quick link read under it carries that name in its Area.
            if (footer == null)
            {
                return;
            }
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "FooterLeft"
                            || m_xmlReader.Name == "FooterCenter"
                            || m_xmlReader.Name == "FooterRight")
                        {
                            ReadControls(footer, m_xmlReader.Name);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Footer")
                {
                    return;
                }
            }
        }
        private void ReadControls(EldalorDocFooter footer, string area)
        {
            if (footer == null)
            {
                return;
            }
            // Moves from the area element to its Controls child. A non-empty Controls goes to
            // ReadQuickLinks, which returns on the Controls end tag, and the first check below
            // sees that same tag and stops. An empty <Controls/> has no end tag, so the second
            // check stops on the element itself.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Controls" && !m_xmlReader.IsEmptyElement)
                        {
                            ReadQuickLinks(footer, area);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Controls")
                {
                    break;
                }
                if (m_xmlReader.Name == "Controls" && m_xmlReader.IsEmptyElement)
                {
                    break;
                }
            }
        }

        private void ReadQuickLinks(EldalorDocFooter footer, string area)
        {
            if (footer == null || System.String.IsNullOrEmpty(area))
            {
                return;
            }
            // link holds the most recent QuickLink, so a CtrlDisplayStates element that follows is
            // attached to that link.
            EldalorDocQuickLink link = null;
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "QuickLink")
                        {
                            link = CreateQuickLink(area);
                            if (link != null)
                            {
                                footer.Add(link);
                            }
                        }
                        else if (m_xmlReader.Name == "CtrlDisplayStates" && !m_xmlReader.IsEmptyElement)
                        {
                            ReadCtrlDisplayStates(link);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Controls")
                {
                    return;
                }
            }
        }
        private EldalorDocQuickLink CreateQuickLink(String area)
        {
            // Always returns a new link with the given area. Attributes with empty values are
            // skipped, and FctType is stored as the link's Function.
            EldalorDocQuickLink link = new EldalorDocQuickLink();
            link.Area = area;

            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (val != string.Empty)
                    {
                        switch (attrName)
                        {
                            case "Name":
                                link.Name = val;
                                break;
                            case "Type":
                                link.Type = val;
                                break;
                            case "FctType":
                                link.Function = val;
                                break;
                            default:
                                break;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
            return link;
        }

        private void ReadHeader(EldalorDocHeader eldalorDocHeader)
        {
            if (eldalorDocHeader == null)
            {
                return;
            }
            // Only the Header's attributes are read, and empty values are skipped. The boolean
            // ones go through XmlConvert.ToBoolean, so "true" or "1" set them, while text such as
            // "yes" throws and ends the read.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (val != string.Empty)
                    {
                        switch (attrName)
                        {
                            case "BackButton":
                                eldalorDocHeader.IsBackButtonSelected = XmlConvert.ToBoolean(val);
                                break;
                            case "BackButtonLabel":
                                eldalorDocHeader.BackButtonLabel = val;
                                break;
                            case "ShowDate":
                                eldalorDocHeader.IsShowDateSelected = XmlConvert.ToBoolean(val);
                                break;
                            case "ShowTime":
                                eldalorDocHeader.IsShowTimeSelected = XmlConvert.ToBoolean(val);
                                break;
                            default:
                                break;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
        }

        /// <summary>
        /// Liest Functionsns
        /// </summary>
        /// <param name="sheetConfg">Type: EldalorDocSheetConfiguration</param>
        private void ReadFunctions(EldalorDocSheetConfiguration sheetConfg)
        {
            // The Name attribute of FunctionConfs names the sheet's function collection. Each
            // FunctionConf child below becomes one function in it.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                // loop through attributes
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (val != string.Empty)
                    {
                        switch (attrName)
                        {
                            case "Name":
                                sheetConfg.Functions.Name = val;
                                break;
                            default:
                                break;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
            // loop through children
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "FunctionConf")
                        {
                            ReadFunction(sheetConfg.Functions);
                        }
                        break;
                }
                if ((m_xmlReader.NodeType == XmlNodeType.EndElement && (m_xmlReader.Name == "FunctionConfs")
                    || m_xmlReader.Name == "SheetConfiguration"))
                {
                    break;
                }
                if (m_xmlReader.Name == "Favourites")
                {
                    return;
                }
            }
        }

        private void ReadFavourites(EldalorDocSheetConfiguration sheetConfg)
        {
            // Same layout as the function list, but the children are controls: the Controls child
            // is read into the sheet's Favourites container by the ReadControls used for rooms and
            // sites.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                // loop through attributes
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (val != string.Empty)
                    {
                        switch (attrName)
                        {
                            case "Name":
                                sheetConfg.Favourites.Name = val;
                                break;
                            default:
                                break;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
            }
            // loop through children
            while (m_xmlReader.Read())
            {
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Controls")
                        {
                            ReadControls(sheetConfg.Favourites);
                        }
                        break;
                }
                if ((m_xmlReader.NodeType == XmlNodeType.EndElement && (m_xmlReader.Name == "Favourites")
                    || m_xmlReader.Name == "SheetConfiguration"))
                {
                    break;
                }
                if (m_xmlReader.Name == "SheetConfiguration")
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Liest Profile
        /// </summary>
        /// <param name="eldalorDocFunctions">Type: EldalorDocFunctions</param>
        private void ReadFunction(EldalorDocFunctions eldalorDocFunctions)
        {
            // GetAttribute reads Name and Type without moving off the element. The function is
            // created under its Name, and Type is stored as given, which is null when the
            // attribute is absent.
            string strName = m_xmlReader.GetAttribute("Name"); // local name
            string strType = m_xmlReader.GetAttribute("Type"); // FunctionClass
            EldalorDocFunction eldalorDocFunction = eldalorDocFunctions.CreateChild(strName) as EldalorDocFunction;
            eldalorDocFunction.Type = strType;

            while (m_xmlReader.Read())
            {
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Display states inside a FunctionConf fill that function's
                        // CtrlDisplayStates; the loop ends at the FunctionConf end tag.
                        if (m_xmlReader.Name == "CtrlDisplayStates")
                        {
                            ReadCtrlDisplayStates(eldalorDocFunction);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "FunctionConf")
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the starting point for EldalorDocBuilding; traversing from building to root is quite common.
        /// 
        /// Thankfully there are attributes to read :-O.
        /// </summary>
        private void ReadBuilding()
        {
            // The building is created from the element's attributes first, then each non-empty
            // Levels child is read into it until the Building end tag.
            EldalorDocBuilding building = this.SettingEldalorDocBuilding();
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Levels" && !m_xmlReader.IsEmptyElement)
                        {
                            ReadLevels(building);
                        }
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Building")
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Create and read attributes of Building
        /// </summary>
        /// <returns></returns>
        private EldalorDocBuilding SettingEldalorDocBuilding()
        {
            IDictionary<string, string> attributes = ReadAttributes();
            string name = string.Empty;
            string font = string.Empty;
            EldalorDocBuilding building = null;

            // A building is created, under its Name, only when the Name attribute exists, and Font
            // is applied only to a building that was created. Without a Name, the method returns
            // null.
            if (attributes.TryGetValue("Name", out name))
            {
                building = m_docProject.CreateChild(name) as EldalorDocBuilding;
            }
            if (attributes.TryGetValue("Font", out font) && building != null)
            {
                building.Font = font;
            }
            return building;
        }

        private void ReadLevels(EldalorDocBuilding building)
        {
            // Each Level element becomes a level of this building. Besides the Levels end tag, the
            // Building end tag also stops the loop.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Level")
                        {
                            ReadLevel(building);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Levels")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "Building")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void ReadLevel(EldalorDocBuilding building)
        {
            EldalorDocLevel level = this.SettingEldalorDocLevel(building);
            // Rooms inside the level are read until the Level end tag; other children are passed
            // over.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Rooms")
                        {
                            ReadRooms(level);
                        }
                        break;
                    default:
                        break;
                }
                if (m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Level")
                {
                    return;
                }
            }
        }

        private EldalorDocLevel SettingEldalorDocLevel(EldalorDocBuilding building)
        {
            EldalorDocLevel level = null;
            string name = string.Empty, font = string.Empty;

            // A level is created only if the element has at least one attribute, and empty values
            // are ignored. Example: <Level Font="F"> gives a level with an empty name and font F,
            // while a Level with no attributes gives null.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (val != string.Empty)
                    {
                        if (attrName == "Name")
                        {
                            name = val;
                        }
                        else if (attrName == "Font")
                        {
                            font = val;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
                level = building.CreateChild(name) as EldalorDocLevel;
                level.Font = font;
            }
            return level;
        }

        private void ReadRooms(EldalorDocLevel level)
        {
            // Each Room element becomes a room of this level. The Level end tag is a second stop
            // besides the Rooms end tag.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Room")
                        {
                            ReadRoom(level);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Rooms")
                        {
                            //normal exit
                            return;
                        }
                        if (m_xmlReader.Name == "Level")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void ReadRoom(EldalorDocLevel level)
        {
            EldalorDocRoom room = this.SettingEldalorDocRoom(level);
            // The room's function groups sit in its Functions child; the loop ends at the Room end
            // tag.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Functions")
                        {
                            ReadControlGroups(room);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Rooms")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "Room")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private EldalorDocRoom SettingEldalorDocRoom(EldalorDocLevel level)
        {
            EldalorDocRoom room = null;
            string name = string.Empty, filter = string.Empty, font = string.Empty;

            // Same rule as for levels, with Filter read as well. A room is created only when the
            // element has attributes, and empty values leave name, filter or font at the empty
            // string.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (val != string.Empty)
                    {
                        if (attrName == "Name")
                        {
                            name = val;
                        }
                        else if (attrName == "Filter")
                        {
                            filter = val;
                        }
                        else if (attrName == "Font")
                        {
                            font = val;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
                room = level.CreateChild(name) as EldalorDocRoom;
                room.Filter = filter;
                room.Font = font;
            }
            return room;
        }

        private void ReadControlGroups(EldalorDocRoom room)
        {
            // In the XML a room's groups are Function elements inside Functions. Each one becomes
            // an EldalorDocControlGroup child of the room.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Function")
                        {
                            ReadControlGroup(room);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Functions")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "Room")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void ReadControlGroup(EldalorDocRoom room)
        {
            EldalorDocControlGroup eldalorDocFunction = this.SettingEldalorDocControlGroup(room);

            // Controls inside this Function go into the new group; the loop ends at the Function
            // end tag.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Controls")
                        {
                            ReadControls(eldalorDocFunction);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Function")
                        {
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }

        }

        private EldalorDocControlGroup SettingEldalorDocControlGroup(EldalorDocRoom room)
        {
            EldalorDocControlGroup group = null;
            string name = string.Empty, font = string.Empty;

            // Creates the group under its Name only if the element has attributes, skipping empty
            // values, just as for levels and rooms.
            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    string attrName = m_xmlReader.Name;
                    string val = m_xmlReader.Value;

                    if (val != string.Empty)
                    {
                        if (attrName == "Name")
                        {
                            name = val;
                        }
                        else if (attrName == "Font")
                        {
                            font = val;
                        }
                    }
                }
                while (m_xmlReader.MoveToNextAttribute());
                group = room.CreateChild(name) as EldalorDocControlGroup;
                group.Font = font;
            }
            return group;
        }

        private void ReadControls(EldalorDocContainer ctrlsContainer)
        {
            // An element counts as a control only when its name is in the control factory's
            // ControlNames; other elements are passed over. Besides Controls, the end tags of the
            // enclosing sections also stop the loop.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (EldalorDocControlFactory.Instance.ControlNames.Contains(m_xmlReader.Name))
                        {
                            this.ReadControl(ctrlsContainer);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Controls" ||
                            m_xmlReader.Name == "Function" ||
                            m_xmlReader.Name == "Favourites" ||
                            m_xmlReader.Name == "TimeSwitchControls" ||
                            m_xmlReader.Name == "CsChartControls" ||
                            m_xmlReader.Name == "StoreSceneControls" ||
                            m_xmlReader.Name == "WeatherValues" ||
                            m_xmlReader.Name == "StatusSite")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "CentralSite")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void ReadControl(EldalorDocContainer container)
        {
            // The element name itself selects the control class, because it is passed to the
            // container's CreateChild. When no control results, its display states and connections
            // are not read, and the loop just runs to the control's end tag.
            string controlName = m_xmlReader.Name;
            EldalorDocControl controlBase = CreateAndReadAttributes_Control(container, controlName);

            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (controlBase != null)
                        {
                            if (m_xmlReader.Name == "CtrlDisplayStates")
                            {
                                ReadCtrlDisplayStates(controlBase);
                            }
                            if (m_xmlReader.Name == "Connections")
                            {
                                ReadConnections(controlBase);
                            }
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Controls")
                        {
                            return;
                        }
                        // Any end tag whose name is a control name ends this method.
                        if (EldalorDocControlFactory.Instance.ControlNames.Contains(m_xmlReader.Name))
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// This code is not really that generic. I didnt think of using EldalorDocControlFactory. Thats ok, so this code isnt
        /// generic.
        /// Logically it would be ok to fill a table in which the control type is the key and the fuction to read
        /// the control attributes is the value:
        ///  
        /// Dictionry&lt;Type, Delegate>
        /// 
        /// Filling the dictionary and reading the document with type specific reading code would be ok. Slightly/moderately more generic.
        /// Also the DOM Tree of the display-states is not really generic in this code since the actual target is still serialization.
        /// 
        /// When the document itself would last forever it would be better to investigate into more generic c# code.
        /// When the schema changes you have to add the control and attribute to both eigther xml- and code-schema.
        /// Sad, but true.
        /// 
        /// </summary>
        /// <param name="ctrlContainer"></param>
        /// <param name="controlXmlName"></param>
        /// <returns></returns>
        private EldalorDocControl CreateAndReadAttributes_Control(EldalorDocContainer ctrlContainer, string controlXmlName)
        {
            // Attributes are read only for a control that was created. The common Name and Font
            // come first, then the type-specific reader from the map.
            EldalorDocControl control = ctrlContainer.CreateChild(controlXmlName, "") as EldalorDocControl;
            if (control != null)
            {
                IDictionary<string, string> attributes = ReadAttributes();
                ReadControlBaseAttributes(control, attributes);
                ReadControlTypeSpecificAttributes(control, attributes);
            }
            return control;
        }

        private void ReadControlBaseAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            {
                string controlName = string.Empty;
                string font = String.Empty;
                // Name and Font overwrite the control's values only when present; missing
                // attributes leave what CreateChild set.
                if (attributes.TryGetValue("Name", out controlName))
                {
                    control.Name = controlName;
                }
                if (attributes.TryGetValue("Font", out font))
                {
                    control.Font = font;
                }
            }
        }
        private void ReadControlTypeSpecificAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            ReadControlAttributesDelegate readControlFunction = null;
            // The reader is found by the control's exact runtime type. A type without an entry is
            // not an error: the control keeps only its base attributes, and a warning is logged
            // when warnings are enabled.
            if (m_ControlTypeToReadFctMap.TryGetValue(control.GetType(), out readControlFunction))
            {
                readControlFunction(control, attributes);
            }
            else
            {
                if (log.IsWarnEnabled) log.Warn("No attribute Reader for " + control.GetType().ToString());
            }
        }
        private void ReadSwitchAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocSwitch ctrlSwitch = (EldalorDocSwitch)control;
            string type = "";
            // The Type attribute becomes SwitchType; without it, the switch keeps its current
            // type.
            if (attributes.TryGetValue("Type", out type))
            {
                ctrlSwitch.SwitchType = type;
            }
        }

        private void ReadControlModeAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocControlMode controlMode = (EldalorDocControlMode)control;
            string type = string.Empty;
            string evaluationType = string.Empty;
            // Type and EvaluationType are copied as text when present; each missing one leaves its
            // property as it was.
            if (attributes.TryGetValue("Type", out type))
            {
                controlMode.ControlModeType = type;
            }
            if (attributes.TryGetValue("EvaluationType", out evaluationType))
            {
                controlMode.EvaluationType = evaluationType;
            }
        }

        /// <summary>
        /// Reads dimmer specific attributes
        /// </summary>
        /// <param name="control"></param>
        /// <param name="attributes"></param>
        private void ReadDimmerAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocDimmer ctrlDimmer = (EldalorDocDimmer)control;
            // MinValue and MaxValue come from ReadMinMaxAttributes. StepWidth is parsed with
            // Convert.ToInt32 in the current culture, so "2.5" or "ten" throws a FormatException
            // and ends the read.
            ReadMinMaxAttributes(ctrlDimmer, attributes);

            string strStepWidth;
            if (attributes.TryGetValue("StepWidth", out strStepWidth))
            {
                ctrlDimmer.StepWidth = Convert.ToInt32(strStepWidth);
            }
        }

        private void ReadDimmerKnobAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocDimmerKnob knob = (EldalorDocDimmerKnob)control;
            // The knob reads its range and StepWidth with the same rules as the dimmer.
            ReadMinMaxAttributes(knob, attributes);

            string strStepWidth;
            if (attributes.TryGetValue("StepWidth", out strStepWidth))
            {
                knob.StepWidth = Convert.ToInt32(strStepWidth);
            }
        }

        private void ReadColourControlAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocColourControl ctrlColour = (EldalorDocColourControl)control;
            // The colour control takes only the DefaultMinValue and DefaultMaxValue pair.
            ReadDefaultMinMaxAttributes(ctrlColour, attributes);
        }

        private void ReadTunableWhiteControlAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocTunableWhiteControl ctrlTw = (EldalorDocTunableWhiteControl)control;
            // Tunable white takes both the range and the default range, each pair only where its
            // attributes are present.
            ReadMinMaxAttributes(ctrlTw, attributes);
            ReadDefaultMinMaxAttributes(ctrlTw, attributes);
        }


        private void ReadWeatherAnalogValueAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocWeatherAnalogValue weatherAnalogValue = (EldalorDocWeatherAnalogValue)control;
            string value = string.Empty;
            // One local is reused for the three lookups. DefaultDecimalPlaces is stored as text
            // here, unlike the parsed DecimalPlaces of the analog display.
            if (attributes.TryGetValue("Type", out value))
            {
                weatherAnalogValue.ValueType = value;
            }
            if (attributes.TryGetValue("DefaultDecimalPlaces", out value))
            {
                weatherAnalogValue.DefaultDecimalPlaces = value;
            }
            if (attributes.TryGetValue("DefaultUnit", out value))
            {
                weatherAnalogValue.DefaultUnit = value;
            }
        }

        private void ReadAnalogDisplayControlAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocAnalogDisplayControl ctrlAnalogDisplay = (EldalorDocAnalogDisplayControl)control;
            ReadMinMaxAttributes(ctrlAnalogDisplay, attributes);

            string value;
            // DecimalPlaces is set only when it parses as an unsigned integer: "2" sets 2, while
            // "-1" or "2.0" are ignored.
            if (attributes.TryGetValue("DecimalPlaces", out value))
            {
                uint decimalPlaces = 0;
                if (uint.TryParse(value, out decimalPlaces))
                {
                    ctrlAnalogDisplay.DecimalPlaces = decimalPlaces;
                }
            }
            if (attributes.TryGetValue("Unit", out value))
            {
                ctrlAnalogDisplay.Unit = value;
            }
        }
        /// <summary>
        /// Reads color data
        /// </summary>
        /// <param name="control"></param>
        /// <param name="attributes"></param>
        private void ReadColourDisplayControlAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocColourDisplay colourDisplay = (EldalorDocColourDisplay)control;
            // The colour display reads both the range and the default range, then Type and Shape
            // as plain text when present.
            ReadMinMaxAttributes(colourDisplay, attributes);
            ReadDefaultMinMaxAttributes(colourDisplay, attributes);

            string type;
            if (attributes.TryGetValue("Type", out type))
            {
                colourDisplay.Type = type;
            }
            string shape;
            if (attributes.TryGetValue("Shape", out shape))
            {
                colourDisplay.Shape = shape;
            }
        }
        private void ReadControlModeSwitchOverControlAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocControlModeSwitchOver controlModeSwitchOver = (EldalorDocControlModeSwitchOver)control;
            string evaluationType = string.Empty;
            // Only EvaluationType is read for this control.
            if (attributes.TryGetValue("EvaluationType", out evaluationType))
            {
                controlModeSwitchOver.EvaluationType = evaluationType;
            }
        }

        private void ReadWeatherBinaryValueAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocWeatherBinaryValue weatherBinaryValue = (EldalorDocWeatherBinaryValue)control;
            string value;
            // The Type attribute is stored as the weather value's ValueType.
            if (attributes.TryGetValue("Type", out value))
            {
                weatherBinaryValue.ValueType = value;
            }
        }
        private void ReadWeatherPlaceholderAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocWeatherPlaceholder weatherPlaceholder = (EldalorDocWeatherPlaceholder)control;
            string value;
            // As for the binary weather value, Type becomes ValueType.
            if (attributes.TryGetValue("Type", out value))
            {
                weatherPlaceholder.ValueType = value;
            }
        }
        private void ReadSlatBlindAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            // Slat blinds, basic reference values, multi read-only and blind controls read only
            // MinValue and MaxValue.
            EldalorDocSlatBlind ctrlSlatBlind = (EldalorDocSlatBlind)control;
            ReadMinMaxAttributes(ctrlSlatBlind, attributes);
        }
        private void ReadBasicRefValueAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocBasicRefValue ctrlBasicRefValue = (EldalorDocBasicRefValue)control;
            ReadMinMaxAttributes(ctrlBasicRefValue, attributes);
        }
        private void ReadMultiReadOnlyAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocMultiReadOnly ctr = (EldalorDocMultiReadOnly)control;
            ReadMinMaxAttributes(ctr, attributes);
        }
        private void ReadBlindControlAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocBlindControl ctr = (EldalorDocBlindControl)control;
            ReadMinMaxAttributes(ctr, attributes);
        }
        private void ReadBasicRefValueOffsetAttributes(EldalorDocControl control, IDictionary<string, string> attributes)
        {
            EldalorDocBasicRefValueOffset ctr = (EldalorDocBasicRefValueOffset)control;
            // SymmetricOffsetSize is parsed as an int in the current culture and throws on
            // non-integers. StepSize is parsed with the invariant culture and passed through
            // CheckStepSize, so "0.3" is stored as 0.5 and "1.3" as 1.5.
            ReadMinMaxAttributes(ctr, attributes);
            string val;
            if (attributes.TryGetValue("SymmetricOffsetSize", out val))
            {
                ctr.SymmetricOffsetSize = Convert.ToInt32(val);
            }
            if (attributes.TryGetValue("StepSize", out val))
            {
                ctr.StepSize = CheckStepSize(Convert.ToDouble(val, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Check the step size.
        /// ELDALOR-1473: invalid step sizes may have been entered in the CSChart-Editor - so we have to deal with it here while parsing the xml doc of the project.
        /// This time we take 0.5 if stepSize is less than 0.5 or 2.0 if its greater than 2.0
        /// </summary>
        /// <param name="stepSize"></param>
        /// <returns></returns>
        private double CheckStepSize(double stepSize)
        {
            // Clamps the value into 0.5 to 2.0, then snaps it with RoundStepSize. Traces: 5.0
            // clamps to 2.0 and stays 2.0; 0.2 clamps to 0.5 and stays 0.5; 1.1 is already in
            // range and rounds to 1.0.
            if (stepSize < 0.5)
            {
                stepSize = 0.5;
            }
            else if (stepSize > 2.0)
            {
                stepSize = 2.0;
            }
            if (stepSize != 0.5
                || stepSize != 1.0
                || stepSize != 1.5
                || stepSize != 2.0
                )
            {
                stepSize = RoundStepSize(stepSize);
            }
            return stepSize;
        }
        /// <summary>
        /// All step sizes maybe in range 0.5 to 2.0 (ELDALOR-1473)
        /// </summary>
        /// <param name="stepSize"></param>
        /// <returns></returns>
        private double RoundStepSize(double stepSize)
        {
            // Snaps to the nearest half step, with halfway values going up: 0.74 gives 0.5, 0.75
            // gives 1.0, 1.25 gives 1.5 and 1.9 gives 2.0. Values of 2.0 or more are returned
            // unchanged, and anything under 0.75 becomes 0.5.
            if (stepSize < 0.75) { stepSize = 0.5; }
            else if (stepSize < 1.25) { stepSize = 1.0; }
            else if (stepSize < 1.75) { stepSize = 1.5; }
            else if (stepSize < 2.0) { stepSize = 2.0; }

            return stepSize;
        }

        /// <summary>
        /// Reads max/min values
        /// </summary>
        /// <param name="controlWthMinMax"></param>
        /// <param name="attributes"></param>
        private void ReadMinMaxAttributes(IEldalorDocControlWithMinMaxValue controlWthMinMax, IDictionary<string, string> attributes)
        {
            string value;
            // Both bounds use the invariant culture, so "0.5" means one half whatever the
            // machine's culture. Non-numeric text throws a FormatException and ends the read.
            if (attributes.TryGetValue("MinValue", out value))
            {
                controlWthMinMax.MinValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            if (attributes.TryGetValue("MaxValue", out value))
            {
                controlWthMinMax.MaxValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Read the controls default values
        /// </summary>
        /// <param name="controlWithDefaultMinMax"></param>
        /// <param name="attributes"></param>
        private void ReadDefaultMinMaxAttributes(IEldalorDocControlWithDefaultMinMaxValue controlWithDefaultMinMax, IDictionary<string, string> attributes)
        {
            string value;
            // Same parsing rules as ReadMinMaxAttributes, applied to the default bounds; each is
            // set only when its attribute exists.
            if (attributes.TryGetValue("DefaultMinValue", out value))
            {
                controlWithDefaultMinMax.DefaultMinValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            if (attributes.TryGetValue("DefaultMaxValue", out value))
            {
                controlWithDefaultMinMax.DefaultMaxValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Read "DisplayStates"
        /// </summary>
        /// <param name="control">Either EldalorDocFunction or EldalorDocControl</param>
        private void ReadCtrlDisplayStates(EldalorDocControlBase control)
        {
            // Used for controls, functions and quick links through their common base type. Each
            // CtrlDisplayState fills one state in the owner's collection. A Connections or Control
            // end tag also ends the loop.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "CtrlDisplayState")
                        {
                            this.ReadCtrlDisplayState(control.CtrlDisplayStates);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "CtrlDisplayStates" ||
                            m_xmlReader.Name == "Connections")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "Control")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        private void ReadCtrlDisplayState(EldalorDocCtrlDisplayStates eldalorDocCtrlDisplayStates)
        {
            // The state comes from CreateAndReadAttributes_CtrlDisplayState. Each
            // CtrlDisplayElement inside it is then read into that state until the state's end tag.
            EldalorDocCtrlDisplayState documentCtrlState = CreateAndReadAttributes_CtrlDisplayState(eldalorDocCtrlDisplayStates);
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "CtrlDisplayElement")
                        {
                            ReadCtrlDisplayElement(documentCtrlState);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "CtrlDisplayState")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "CtrlDisplayStates")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private EldalorDocCtrlDisplayState CreateAndReadAttributes_CtrlDisplayState(EldalorDocCtrlDisplayStates eldalorDocCtrlDisplayStates)
        {
            EldalorDocCtrlDisplayState ctrlDisplayState = null;

            IDictionary<string, string> attributes = ReadAttributes();
            string name = "";

            // A state already in the collection under the element's Name is reused and filled in,
            // so reading adds no second state of that name. When Name is missing, TryGetValue sets
            // name to null, and the new state is created with a null name.
            if (attributes.TryGetValue("Name", out name))
            {
                ctrlDisplayState = eldalorDocCtrlDisplayStates.FindByName(name) as EldalorDocCtrlDisplayState;
            }
            if (ctrlDisplayState == null)
            {
                ctrlDisplayState = eldalorDocCtrlDisplayStates.CreateChild(name) as EldalorDocCtrlDisplayState;
            }
            return ctrlDisplayState;
        }


        private void ReadCtrlDisplayElement(EldalorDocCtrlDisplayState state)
        {
            EldalorDocCtrlDisplayElement ctrlDisplayElement = CreateAndReadAttributes_CtrlDisplayElement(state);
            EldalorDocBase targetDisplayBlock = null;
            // targetDisplayBlock starts as the element's first existing block, so the first
            // TextBlock or ImageBlock read updates it when the class matches. After that it is
            // cleared, and later blocks are appended. Example: an element holding one TextBlock,
            // read with two TextBlocks, ends with two blocks, the first updated and the second
            // new.
            if (ctrlDisplayElement.DisplayBlocks.Count > 0)
            {
                targetDisplayBlock = ctrlDisplayElement.DisplayBlocks[0];
            }
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "TextBlock")
                        {
                            ReadTextBlock(ctrlDisplayElement, targetDisplayBlock);
                            targetDisplayBlock = null;
                        }
                        else if (m_xmlReader.Name == "ImageBlock")
                        {
                            ReadImageBlock(ctrlDisplayElement, targetDisplayBlock);
                            targetDisplayBlock = null;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "CtrlDisplayElement")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "CtrlDisplayState")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        private EldalorDocCtrlDisplayElement CreateAndReadAttributes_CtrlDisplayElement(EldalorDocCtrlDisplayState state)
        {
            EldalorDocCtrlDisplayElement ctrlDisplayElement = null;

            IDictionary<string, string> attributes = ReadAttributes();
            string name = "";

            // Display elements follow the same find-or-create rule as states: a matching Name is
            // reused, otherwise a child is created, with a null name when the attribute is
            // missing.
            if (attributes.TryGetValue("Name", out name))
            {
                ctrlDisplayElement = state.FindByName(name) as EldalorDocCtrlDisplayElement;
            }
            if (ctrlDisplayElement == null)
            {
                ctrlDisplayElement = state.CreateChild(name) as EldalorDocCtrlDisplayElement;
            }
            return ctrlDisplayElement;
        }

        private void ReadImageBlock(EldalorDocCtrlDisplayElement element, EldalorDocBase targetDisplayBlock)
        {
            this.CreateAndReadAttributes_ImageBlock(element, targetDisplayBlock);
            // Setting the parameter to null affects only this method's copy. ImageBlock elements
            // met inside the loop are therefore always added as new blocks.
            targetDisplayBlock = null;
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "ImageBlock")
                        {
                            CreateAndReadAttributes_ImageBlock(element, targetDisplayBlock);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "ImageBlock")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "CtrlDisplayElement")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void CreateAndReadAttributes_ImageBlock(EldalorDocCtrlDisplayElement element, EldalorDocBase targetDisplayBlock)
        {
            // An ImageBlock passed as target is updated in place. Anything else, whether null or a
            // TextBlock, leads to a new ImageBlock added to the element. Source is set only when
            // the attribute exists.
            EldalorDocImageBlock imageBlock = targetDisplayBlock as EldalorDocImageBlock;
            if (imageBlock == null)
            {
                imageBlock = new EldalorDocImageBlock();
                element.DisplayBlocks.Add(imageBlock);
            }

            IDictionary<string, string> attributes = ReadAttributes();
            string source = "";
            if (attributes.TryGetValue("Source", out source))
            {
                imageBlock.Source = source;
            }
        }

        private void ReadTextBlock(EldalorDocCtrlDisplayElement element, EldalorDocBase targetDisplayBlock)
        {
            this.CreateAndReadAttributes_TextBlock(element, targetDisplayBlock);
            // As with image blocks, only the first block can update an existing one; TextBlock
            // elements met inside the loop are appended as new blocks.
            targetDisplayBlock = null;
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "TextBlock")
                        {
                            CreateAndReadAttributes_TextBlock(element, targetDisplayBlock);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "TextBlock")
                        {
                            return;
                        }
                        if (m_xmlReader.Name == "CtrlDisplayElement")
                        {
                            //leave this method everything fine
                            return;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void CreateAndReadAttributes_TextBlock(EldalorDocCtrlDisplayElement element, EldalorDocBase targetDisplayBlock)
        {
            // New text blocks get the element as Parent before being added. Text and Color are set
            // only when present.
            EldalorDocTextBlock textBlock = targetDisplayBlock as EldalorDocTextBlock;
            if (textBlock == null)
            {
                textBlock = new EldalorDocTextBlock();
                textBlock.Parent = element;
                element.DisplayBlocks.Add(textBlock);
            }

            IDictionary<string, string> attributes = ReadAttributes();
            string text = "";
            if (attributes.TryGetValue("Text", out text))
            {
                textBlock.Text = text;
            }
            string color = "";
            if (attributes.TryGetValue("Color", out color))
            {
                textBlock.Color = color;
            }
        }

        /// <summary>
        /// If the knx-ga-connection code is used - assume one. Not all at once. A connection lets link to the
        /// thing where it was used; we assume only one instance per read-operation.
        /// </summary>
        /// <param name="eldalorDocConnections"></param>
        private void ReadKnxGaConnection(EldalorDocConnections eldalorDocConnections)
        {
            // Only the attributes are read. The reader stays on the element's last attribute, and
            // the surrounding loop moves on from there.
            CreateAndReadAttributes_KnxGaConnection(eldalorDocConnections);
        }
        /// <summary>
        /// depending on the knx-ga code connections or knx-ga connections have to be read.
        /// Depending on the context of the control we try to figure out the possible content.
        /// 
        /// this code isnt really generic.
        /// </summary>
        /// <param name="control"></param>
        private void ReadConnections(IHasConnections control)
        {
            // Plain Connection and KnxGaConnection elements go into the same Connections
            // container. Besides the Connections end tag, any node named like a control ends the
            // loop. At that point a CsChart owner has UpdateTempConnections called after its
            // connections are read.
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Connection")
                        {
                            this.ReadConnection(control.Connections);
                        }
                        else if (m_xmlReader.Name == "KnxGaConnection")
                        {
                            this.ReadKnxGaConnection(control.Connections);
                        }
                        break;
                    default:
                        break;
                }
                if ((m_xmlReader.NodeType == XmlNodeType.EndElement && m_xmlReader.Name == "Connections") ||
                    EldalorDocControlFactory.Instance.ControlNames.Contains(m_xmlReader.Name))
                {
                    if (control is EldalorDocCsChart)
                    {
                        EldalorDocCsChart csChart = control as EldalorDocCsChart;
                        csChart.UpdateTempConnections();
                    }
                    return; // everything fine
                }
            }
        }

        private void ReadChannelConnections(EldalorDocChannel channel)
        {
            while (m_xmlReader.Read())
            {
                ShowXml();
                switch (m_xmlReader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (m_xmlReader.Name == "Connection")
                        {
                            this.ReadConnection(channel.Connections);
                        }
                        else if (m_xmlReader.Name == "KnxGaConnection")
                        {
                            this.ReadKnxGaConnection(channel.Connections);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (m_xmlReader.Name == "Channel")
                        {
                            return;
                        }
                        break;
                    default:
                        break;
                }
                if (EldalorDocControlFactory.Instance.ControlNames.Contains(m_xmlReader.Name))
                {
                    return; // everything fine
                }
            }
        }

        /// <summary>
        /// Inconsitent naming ... the xsd-schema shows connection in both upper and lower case.
        /// </summary>
        private void ReadConnection(EldalorDocConnections eldalorDocConnections)
        {
            // Without a Name no connection is created, and the method returns at once without
            // reading past the element, so its children fall to the caller's loop. Otherwise a
            // nested Connection replaces the current one, and each KnxGaConnection inside is added
            // to the current connection rather than to the outer container.
            EldalorDocConnection eldalorDocConnection = this.CreateAndReadAttributes_Connection(eldalorDocConnections);

            if (eldalorDocConnection != null)
            {
                while (m_xmlReader.Read())
                {
                    ShowXml();
                    switch (m_xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (m_xmlReader.Name == "Connection")
                            {
                                eldalorDocConnection = CreateAndReadAttributes_Connection(eldalorDocConnections);
                            }
                            else if (m_xmlReader.Name == "KnxGaConnection")
                            {
                                CreateAndReadAttributes_KnxGaConnection(eldalorDocConnection);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (m_xmlReader.Name == "Connection" || m_xmlReader.Name == "Channel")
                            {
                                return;
                            }
                            // ELDALOR-1435 outside the channels there will be an invalid xml 
                            if (EldalorDocControlFactory.Instance.ControlNames.Contains(m_xmlReader.Name))
                            {
                                // leave this method everything fine
                                return; 
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        private EldalorDocConnection CreateAndReadAttributes_Connection(EldalorDocConnections eldalorDocConnections)
        {
            EldalorDocConnection eldalorDocConnection = null;

            IDictionary<string, string> attributes = ReadAttributes();
            String name = "";

            String strColor = string.Empty;
            // From here: Connection is left or right or both ...
            if (attributes.TryGetValue("Name", out name))
            {
                eldalorDocConnection = eldalorDocConnections.CreateChild(name) as EldalorDocConnection;
            }
            // The colour slot follows how many children the collection holds at this point.
            // Example: with three children, the colour goes to ThirdConnStrColor. With zero or
            // more than four, no colour is stored, and an owner that is not a CsChart ignores
            // Color.
            if (attributes.TryGetValue("Color", out strColor))
            {
                EldalorDocCsChart csChart = eldalorDocConnections.Parent as EldalorDocCsChart;
                if (csChart != null)
                {
                    switch (eldalorDocConnections.Children.Count)
                    {
                        case 1:
                            csChart.FirstConnStrColor = strColor;
                            break;
                        case 2:
                            csChart.SecondConnStrColor = strColor;
                            break;
                        case 3:
                            csChart.ThirdConnStrColor = strColor;
                            break;
                        case 4:
                            csChart.FourthConnStrColor = strColor;
                            break;
                    }
                }
            }
            return eldalorDocConnection;
        }

        private void CreateAndReadAttributes_KnxGaConnection(EldalorDocContainer eldalorDocConnections)
        {
            // Reads the current element's attributes and builds the connection from them; the
            // CsChart configuration reader calls the inner method directly with attributes it
            // already holds.
            IDictionary<string, string> attributes = ReadAttributes();
            this._CreateAndReadAttributes_KnxGaConnection(attributes, eldalorDocConnections);
        }

        private void _CreateAndReadAttributes_KnxGaConnection(IDictionary<string, string> attributes, EldalorDocContainer eldalorDocConnections)
        {
            string strAttribute = null;

            // A KnxGaConnection is created only when all three groups parse as unsigned integers
            // and Attribute is present. Example: MainGroup="1", MiddleGroup="2", SubGroup="3",
            // Attribute="status" creates one; SubGroup="x" or a missing Attribute creates nothing.
            // Because uint.MaxValue marks a failed parse, a group of 4294967295 counts as missing.
            uint mainGroup = _GetUintOrMaxValueFromAttributes(attributes, "MainGroup");
            uint middleGroup = _GetUintOrMaxValueFromAttributes(attributes, "MiddleGroup");
            uint subGroup = _GetUintOrMaxValueFromAttributes(attributes, "SubGroup");
            attributes.TryGetValue("Attribute", out strAttribute);

            if (mainGroup != uint.MaxValue && middleGroup != uint.MaxValue && subGroup != uint.MaxValue && strAttribute != null)
            {
                EldalorDocKnxGaConnection knxGaConnection = eldalorDocConnections.CreateChild("KnxGaConnection", null) as EldalorDocKnxGaConnection;
                knxGaConnection.MainGroup = mainGroup;
                knxGaConnection.MiddleGroup = middleGroup;
                knxGaConnection.SubGroup = subGroup;
                knxGaConnection.ConnectionAttribute = strAttribute;
            }
        }

        /// <summary>
        /// Try reading attributes.
        /// We just read them in a generic way; creation and output to the xml-doc is done with generic delegates too.
        /// </summary>
        /// <returns></returns>
        private IDictionary<string, string> ReadAttributes()
        {
            // Copies every attribute of the current element into a new dictionary, namespace
            // declarations included; an element without attributes gives an empty dictionary. The
            // reader is left on the last attribute, and a later Read still moves past the element.
            // IsEmptyElement reads false from that position, which is why callers check it first.
            IDictionary<string, string> attributes = new System.Collections.Generic.Dictionary<string, string>();

            if (m_xmlReader.MoveToFirstAttribute())
            {
                do
                {
                    attributes.Add(m_xmlReader.Name, m_xmlReader.Value);
                }
                while (m_xmlReader.MoveToNextAttribute());
            }

            return attributes;
        }

        #endregion

        #region hide msdn-interfaced stuff, for instance: move to element


        private XmlNodeType MoveToContent()
        {
            return m_xmlReader.MoveToContent();
        }

        private bool MoveToElement()
        {
            return m_xmlReader.MoveToElement();
        }
        #endregion
        private uint _GetUintOrMaxValueFromAttributes(IDictionary<string, string> attributes, string attributeName)
        {
            // Returns uint.MaxValue when the attribute is missing or does not convert. "12" gives
            // 12. "-1" overflows and "abc" fails to parse; both exceptions are caught, and
            // uint.MaxValue is returned.
            uint value = System.UInt32.MaxValue;
            try
            {
                string strValue;
                if (attributes.TryGetValue(attributeName, out strValue))
                {
                    value = Convert.ToUInt32(strValue, CultureInfo.InvariantCulture);
                }
            }
            catch (System.Exception)
            { }
            return value;
        }

    }
}
