/*
 * Scans an XML file with the base class's reader settings for the first ProjectInfo element and
 * hands the reader to SettingProjectInfo to build the result. Any exception is stored in
 * ReadException and logged, and the method returns false.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

using log4net;

namespace BelviVel
{
   public class EldalorDocXmlProjectInfoReader : EldalorDocXmlReaderBase
   {
      private static readonly ILog logger = LogManager.GetLogger (MethodInfo.GetCurrentMethod ().DeclaringType);

      public EldalorDocXmlProjectInfoReader (string xsdSchemaPath, string filePath)
         : base (xsdSchemaPath, filePath)
      {
      }

      public bool ReadProjectInfo (out EldalorDocProjectInfo prjInfo)
      {
         bool retVal = true;
         // If the file has no ProjectInfo element, the method still returns true with prjInfo
         // null.
         prjInfo = null;
         bool bCont = false;

         try
         {
            // Assigned to the shared field so ShowXml and SettingProjectInfo read from this same
            // reader.
            using (m_xmlReader = XmlReader.Create (m_filePath, m_xmlReaderSettings))
            {
               while (!bCont && m_xmlReader.Read ())
               {
                  ShowXml ();
                  switch (m_xmlReader.NodeType)
                  {
                     case XmlNodeType.Element:
                        if (m_xmlReader.Name == "ProjectInfo")
                        {
                           prjInfo = SettingProjectInfo ();
                           // Ends the loop, so only the first ProjectInfo element is used.
                           bCont = true;
                        }
                        break;
                  }
               }
            }

         } catch (Exception ex)
         {
            ReadException = ex;
            logger.Warn ("ProjektInfo konnte nicht gelesen werden", ex);
            retVal = false;
         }

         return retVal;
      }
   }
}
