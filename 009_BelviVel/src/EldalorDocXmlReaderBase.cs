using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using log4net;

namespace BelviVel
{
    /// <summary>
    /// Shared part of the project file readers: the reader settings with the project schemas, the
    /// file to read, the project being filled and the project info element.
    /// </summary>
    public class EldalorDocXmlReaderBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EldalorDocXmlReaderBase));

        protected XmlReader m_xmlReader;
        protected string m_filePath;
        protected XmlReaderSettings m_xmlReaderSettings;
        protected EldalorDocProject m_docProject;

        /// <summary>
        /// Holds the exception of a failed schema load or read. It stays null while all is well.
        /// </summary>
        public Exception ReadException { get; protected set; }

        /// <summary>
        /// Every known schema version is loaded from xsdSchemaPath under its default file name. When
        /// one cannot be loaded, the exception is kept in ReadException and nothing is read.
        /// </summary>
        public EldalorDocXmlReaderBase(string xsdSchemaPath, string filePath)
        {
            m_filePath = filePath;
            m_xmlReaderSettings = new XmlReaderSettings();
            try
            {
                XmlSchemaSet schemaSet = new XmlSchemaSet();
                for (int i = 0; i < EldalorDocXml.SCHEMA_VERSIONS.Length; i++)
                {
                    schemaSet.Add(EldalorDocXml.SCHEMA_VERSIONS[i], Path.Combine(xsdSchemaPath, EldalorDocXml.DEFAULT_SCHEMA_LOCATIONS[i]));
                }
                m_xmlReaderSettings.Schemas = schemaSet;
                m_xmlReaderSettings.ValidationType = ValidationType.Schema;
            }
            catch (Exception ex)
            {
                log.Error("Could not create xml-schema from " + xsdSchemaPath, ex);
                ReadException = ex;
            }
        }

        /// <summary>
        /// Logs the node the reader stands on (debug level only).
        /// </summary>
        protected void ShowXml()
        {
            if (log.IsDebugEnabled)
            {
                log.Debug(m_xmlReader.NodeType + " " + m_xmlReader.Name);
            }
        }

        protected bool IsKnownNavigatorXmlNamespace(string xmlNs)
        {
            return Array.IndexOf(EldalorDocXml.SCHEMA_VERSIONS, xmlNs) >= 0;
        }

        /// <summary>
        /// Reads the attributes of the ProjectInfo element the reader stands on. The dates are kept
        /// in the form EldalorDocProjectInfo uses ("dd.MM.yyyy HH:mm").
        /// </summary>
        protected EldalorDocProjectInfo SettingProjectInfo()
        {
            EldalorDocProjectInfo info = new EldalorDocProjectInfo();
            info.Name = m_xmlReader.GetAttribute("ProjectName");
            info.Author = m_xmlReader.GetAttribute("Author");
            info.CreationDate = EldalorDocXml.ReadDateFromStringOrNow(m_xmlReader.GetAttribute("CreationDate")).ToString(EldalorDocXml.s_ReadToDateTimeFormat, CultureInfo.InvariantCulture);
            info.RevisionDate = EldalorDocXml.ReadDateFromStringOrNow(m_xmlReader.GetAttribute("RevisionDate")).ToString(EldalorDocXml.s_ReadToDateTimeFormat, CultureInfo.InvariantCulture);
            return info;
        }
    }
}
