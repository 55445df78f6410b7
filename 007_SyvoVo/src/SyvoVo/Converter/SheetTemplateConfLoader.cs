/*
 * Reads an XML sheet-template configuration file into a SheetTemplateConf, reporting problems by
 * logging them and appending ConverterError entries to a caller-supplied list instead of throwing.
 * Load checks that the file exists, parses it, verifies the root element and its version, and then
 * runs a series of section readers that each fill part of the same SheetTemplateConf instance. If
 * the file is missing or cannot be parsed, the caller gets a conf holding only its constructor
 * defaults. Attribute text comes through GetValue, which turns a missing attribute into an empty
 * string, and GetInteger, which falls back to a default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Defines an object loading the SheetTemplate configuration file.
    /// </summary>
    public class SheetTemplateConfLoader
    {
        public const string s_AttrValueFavToggleBack = "FavToggleBack";

        public const string s_AttrValueFuncToggleBack = "FuncToggleBack";

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string m_ConfFilePath;

        /// <summary>
        /// Owned by the caller and only appended to, so errors from several loads sharing one list
        /// accumulate.
        /// </summary>
        private IList<ConverterError> m_Errors;


        /// <summary>
        /// Only stores the arguments; the file is not touched until Load runs.
        /// </summary>
        public SheetTemplateConfLoader(string confFilePath, IList<ConverterError> errors)
        {
            this.m_ConfFilePath = confFilePath;
            this.m_Errors = errors;
        }


        /// <summary>
        /// Always returns a conf object, even after errors. A path that does not exist adds no
        /// error and yields the defaults.
        /// </summary>
        public SheetTemplateConf Load()
        {
            SheetTemplateConf stConf = new SheetTemplateConf();

            if (System.IO.File.Exists(this.m_ConfFilePath))
            {
                try
                {
                    XDocument doc = XDocument.Load(this.m_ConfFilePath);

                    this.ReadSheetTemplateElement(doc, stConf);
                }
                catch (System.Xml.XmlException ex)
                {
                    // XmlException is caught before the general handler so that malformed XML is
                    // reported with the parse error code rather than the file-reading one.
                    SheetTemplateConfLoader.log.Error("Failed loading SheetTemplateConfig: " + this.m_ConfFilePath, ex);

                    this.m_Errors.Add(new ConverterError(ConverterError.ERROR_XML_PARSE_ARG0_FILENAME, ex, this.m_ConfFilePath));
                }
                catch (System.Exception ex)
                {
                    // Any other exception, including one thrown while a section reader fills the
                    // conf, is reported as a file-reading error, and the partly filled conf is
                    // still returned.
                    SheetTemplateConfLoader.log.Error("Failed loading SheetTemplateConfig: " + this.m_ConfFilePath, ex);

                    this.m_Errors.Add(new ConverterError(ConverterError.ERROR_READING_FILE_ARG0_NAME, ex, this.m_ConfFilePath));
                } // try
            } // if

            return stConf;
        } // Load


        private void ReadSheetTemplateElement(XDocument doc, SheetTemplateConf conf)
        {
            XElement stElem = doc.Element("SheetTemplate");
            if (stElem != null)
            {
                // The version is compared as an exact string, so "1.00", " 1.0" or a missing
                // attribute (which gives an empty string) stops all further reading.
                string version = this.GetValue(stElem, "Version");
                if (version == "1.0")
                {
                    this.ReadSheetTemplate(stElem, conf);
                }
                else
                {
                    SheetTemplateConfLoader.log.Error("Unsupported SheetTemplateConfig version '" + version);

                    this.m_Errors.Add(new ConverterError(ConverterError.ERROR_WRONG_VERSION_ARG0_FILE_ARG1_NEEDVERSION, this.m_ConfFilePath, "1.0"));
                } // if version == ...
            }
            else
            {
                SheetTemplateConfLoader.log.Error("Missing xml element 'SheetTemplate'");

                this.m_Errors.Add(new ConverterError(ConverterError.ERROR_XML_MISSING_ELEMENT_ARG0_FILE_ARG1_ELEMENT, this.m_ConfFilePath, "SheetTemplate"));
            } // if stElem != null
        } // ReadSheetTemplateElement


        /// <summary>
        /// Each reader looks up its own child element of the root. Only a missing GenerateSheetList
        /// is reported as an error; a missing Options, SheetList, QuickLinkConfiguration, Weather
        /// or EmbeddedSite element leaves the matching settings at their defaults.
        /// </summary>
        private void ReadSheetTemplate(XElement stElem, SheetTemplateConf conf)
        {
            this.ReadSheetTemplate_Sheet(stElem, conf);

            this.ReadSheetTemplate_GenerateSheetList(stElem, conf);

            this.ReadSheetTemplate_Options(stElem, conf);

            this.ReadSheetTemplate_SheetList(stElem, conf);

            this.ReadSheetTemplate_QuickLinkConfiguration(stElem, conf);

            this.ReadSheetTemplate_Weather(stElem, conf);

            this.ReadSheetTemplate_EmbeddedSite(stElem, conf);
        } // ReadSheetTemplate


        private void ReadSheetTemplate_Sheet(XElement stElem, SheetTemplateConf conf)
        {
            // A missing or empty attribute keeps whatever TargetSheetXmlName the conf already
            // holds.
            string value = this.GetValue(stElem, "RelTargetSheetXmlName");
            if (!string.IsNullOrEmpty(value))
            {
                conf.TargetSheetXmlName = value;
                SheetTemplateConfLoader.log.Info("TargetSheetXmlName=" + conf.TargetSheetXmlName);
            } // if
        } // ReadSheetTemplate_Sheet


        private void ReadSheetTemplate_GenerateSheetList(XElement stElem, SheetTemplateConf conf)
        {
            XElement element = stElem.Element("GenerateSheetList");
            if (element != null)
            {
                // Folder becomes an empty string if the element exists but has no Folder
                // attribute.
                conf.Folder = this.GetValue(element, "Folder");
                SheetTemplateConfLoader.log.Info("Folder=" + conf.Folder);
            }
            else
            {
                SheetTemplateConfLoader.log.Error("Missing xml element 'GenerateSheetList'");

                this.m_Errors.Add(new ConverterError(ConverterError.ERROR_XML_MISSING_ELEMENT_ARG0_FILE_ARG1_ELEMENT, this.m_ConfFilePath, "GenerateSheetList"));
            } // if
        } // ReadSheetTemplate_GenerateSheetList


        private void ReadSheetTemplate_Options(XElement stElem, SheetTemplateConf conf)
        {
            XElement elememt = stElem.Element("Options");
            if (elememt != null)
            {
                string value = this.GetValue(elememt, "GenerateControlGroupList");
                // Only the exact lowercase text "true" counts; "True" or "1" leave the option
                // unset. The readers only ever set these flags to true, never to false.
                if (value == "true")
                {
                    conf.SupportsOption_GenerateControlGroupList = true;
                    SheetTemplateConfLoader.log.Info("Option SupportsOption_GenerateControlGroupList=true");
                } // if GenerateControlGroupList = true
            } // if
        } // ReadSheetTemplate_Options


        private void ReadSheetTemplate_SheetList(XElement stElem, SheetTemplateConf conf)
        {
            XElement stList = stElem.Element("SheetList");
            if (stList != null)
            {
                // The same exact-"true" rule applies to each of the four SheetList flags, each
                // checked on its own.
                if (this.GetValue(stList, "GenerateFavSheet") == "true")
                {
                    conf.GenerateFavSheet = true;
                } // if

                if (this.GetValue(stList, "GenerateFuncOverviewSheet") == "true")
                {
                    conf.GenerateFuncOverviewSheet = true;
                } // if

                if (this.GetValue(stList, "HasRightSideList") == "true")
                {
                    conf.HasRightSideList = true;
                } // if

                if (this.GetValue(stList, "ForceCenterHomeButton") == "true")
                {
                    conf.ForceCenterHomeButton = true;
                } // if
            } // if stListElem
        } // ReadSheetTemplate_SheetList


        private void ReadSheetTemplate_QuickLinkConfiguration(XElement stElem, SheetTemplateConf conf)
        {
            XElement stQLCElememt = stElem.Element("QuickLinkConfiguration");
            if (stQLCElememt != null)
            {
                // A slot count that is absent or not an integer becomes 0.
                conf.MaxQuicklinkSlotsLeft = this.GetInteger(stQLCElememt, "MaxQuicklinkSlotsLeft", 0);
                conf.MaxQuicklinkSlotsRight = this.GetInteger(stQLCElememt, "MaxQuicklinkSlotsRight", 0);

                this.ReadQuickLinkDefinitions(stQLCElememt, conf);

                this.ReadQuickLinkNameList(stQLCElememt, "IgnoreQLs", conf.IgnoreQLs);
                this.ReadQuickLinkNameList(stQLCElememt, "PreferQLs", conf.PreferQLs);

                // If either side has no slots, everything goes to the left list. For example,
                // MaxQuicklinkSlotsLeft="4" with no right attribute gives right 0 and sets
                // UseOnlyLeftList.
                if ((conf.MaxQuicklinkSlotsLeft == 0) || (conf.MaxQuicklinkSlotsRight == 0))
                {
                    conf.UseOnlyLeftList = true;
                } // if

                // If there is a defined list of QuickLinks to ingore or to show instead of the current ones then
                // an individual QuickLink fragment preprocessing is needed.
                conf.PreProcessQuickLinkLists = (conf.ForceQLs_Left.Count > 0) || (conf.ForceQLs_Right.Count > 0) ||
                                                (conf.IgnoreQLs.Count > 0) ||
                                                (conf.PreferQLs.Count > 0);
            } // if stQLCElememt != null
        } // ReadSheetTemplate_QuickLinkConfiguration


        private void ReadQuickLinkDefinitions(XElement stQLCElememt, SheetTemplateConf conf)
        {
            // Each QL element names one forced quick link and the side it belongs to.
            IEnumerable<XElement> ql = stQLCElememt.Elements("QL");
            if (ql != null)
            {
                foreach (XElement qlElement in ql)
                {
                    // Entries missing either Side or Name are skipped without an error.
                    string side = this.GetValue(qlElement, "Side");
                    string name = this.GetValue(qlElement, "Name");
                    if (!string.IsNullOrEmpty(side) && !string.IsNullOrEmpty(name))
                    {
                        List<string> qlList = conf.ForceQLs_Left;
                        // Only "right" (any case) selects the right list; any other side text,
                        // such as "top", falls back to the left list.
                        if (side.ToLowerInvariant() == "right")
                        {
                            qlList = conf.ForceQLs_Right;
                        } // if

                        qlList.Add(name);

                        // The match ignores case, so Name="FavoriteToggle" also turns on
                        // UseFavToggleBack.
                        if (name.ToLowerInvariant() == "favoritetoggle".ToLowerInvariant())
                        {
                            conf.UseFavToggleBack = true;
                        } // if
                    } // if
                } // foreach
            } // if qls != null
        } // ReadQuickLinkDefinitions


        private void ReadQuickLinkNameList(XElement stQLCElememt, string name, HashSet<string> nameList)
        {
            // Each child element with the given name adds its Name attribute to the set.
            IEnumerable<XElement> names = stQLCElememt.Elements(name);
            if (names != null)
            {
                string qlName;
                foreach (XElement nElement in names)
                {
                    // A missing Name attribute adds an empty string, and the HashSet ignores
                    // repeated names.
                    qlName = this.GetValue(nElement, "Name");
                    nameList.Add(qlName);
                } // foreach
            } // if qls != null
        } // ReadQuickLinkNameList


        private void ReadSheetTemplate_Weather(XElement stElem, SheetTemplateConf conf)
        {
            XElement sheetElem = stElem.Element("Weather");
            if (sheetElem != null)
            {
                // Absent or invalid counts default to one visible column and one visible line.
                conf.WeatherSheet_VisibleColumnCount = this.GetInteger(sheetElem, "VisibleColumnCount", 1);
                conf.WeatherSheet_VisibleLineCount = this.GetInteger(sheetElem, "VisibleLineCount", 1);
            } // if
        } // ReadSheetTemplate_Weather


        private void ReadSheetTemplate_EmbeddedSite(XElement stElem, SheetTemplateConf conf)
        {
            // All EmbeddedSite elements are flattened together. Each SiteConfiguration under any
            // of them becomes one EmbeddedSiteConfs entry, in document order.
            IEnumerable<XElement> ems = stElem.Elements("EmbeddedSite");
            if (ems != null)
            {
                IEnumerable<XElement> scList = ems.Elements("SiteConfiguration");
                foreach (XElement scElement in scList)
                {
                    EmbeddedSiteConfs siteConfs = new EmbeddedSiteConfs();
                    siteConfs.ElementsAtOnce = this.GetInteger(scElement, "ElementsAtOnce", 0);
                    // The entry is added to the conf before its SubWindows are read; it is filled
                    // in afterwards through the siteConfs reference.
                    conf.EmbeddedSiteConfsList.Add(siteConfs);

                    IEnumerable<XElement> swList = scElement.Elements("SubWindow");
                    if (swList != null)
                    {
                        foreach (XElement swElement in swList)
                        {
                            EmbeddedSiteConf siteConf = new EmbeddedSiteConf();
                            siteConf.ActualElements = this.GetInteger(swElement, "ActualElements", 0);
                            siteConfs.Confs.Add(siteConf);

                            this.ReadEmbeddedSiteTabPanel(swElement, siteConf);
                        } // foreach
                    } // if swList
                } // foreach
            } // if ems
        } // ReadSheetTemplate_EmbeddedSite


        private void ReadEmbeddedSiteTabPanel(XElement swElement, EmbeddedSiteConf siteConf)
        {
            // Every child element of a SubWindow, whatever its name, becomes a TemplateElement
            // built from that element's attributes.
            IEnumerable<XElement> tpList = swElement.Elements();
            foreach (XElement tpElement in tpList)
            {
                siteConf.Children.Add(new TemplateElement(tpElement));
            } // foreach
        } // ReadEmbeddedSiteTabPanel


        /// <summary>
        /// Returns an empty string rather than null for a missing attribute, so callers can compare
        /// the result or test it with IsNullOrEmpty without a null check.
        /// </summary>
        private string GetValue(XElement elem, string attribName)
        {
            string value = string.Empty;
            XAttribute attrib = elem.Attribute(attribName);
            if (attrib != null)
            {
                value = attrib.Value;
            } // if

            return value;
        } // GetValue


        /// <summary>
        /// Empty text keeps the default without logging. Text such as "12" gives 12, while "abc" or
        /// "99999999999" makes Convert.ToInt32 throw; that is logged as a warning and the default
        /// is kept.
        /// </summary>
        private int GetInteger(XElement elem, string attribName, int defaultValue)
        {
            int value = defaultValue;
            string text = this.GetValue(elem, attribName);
            try
            {
                if (!string.IsNullOrEmpty(text))
                {
                    value = Convert.ToInt32(text);
                } // if
            }
            catch (System.Exception ex)
            {
                log.Warn("Value '" + attribName + "' must be an Integer number. '" + text + "' is wrong! Use default!", ex);
            } // try

            return value;
        } // GetInteger
    } // class SheetTemplateConfLoader
} // namespace SyvoVo.Converter
