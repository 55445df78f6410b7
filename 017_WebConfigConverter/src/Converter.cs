/*
 * Merges the appSettings entries of an existing web.config into a template, then writes the result
 * over the existing file. Convert loads both XML documents and keeps both paths for exception
 * messages. It then asks _IsOldWebConfig whether the file lacks a RemoteAccessURL setting. Only in
 * that case does _ConvertToNewWebCOnfig copy the add elements into the template's single
 * appSettings section and save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace WebConfigConverter
{
    public class Converter
    {
        private string mTemplatePath;
        private string mOldWebConfigPath;


        /// <summary>
        /// Returns false only when there is exactly one appSettings element and it holds an add
        /// whose key is RemoteAccessURL. Zero or several sections count as old, so the conversion
        /// step then decides whether to throw.
        /// </summary>
        private bool _IsOldWebConfig(XDocument webcon)
        {
            bool bRetVal = true;

            var appSettings = webcon.Descendants(XName.Get("appSettings"));
            if (appSettings != null && appSettings.Count() == 1)
            {
                var remoteAccessUrl = appSettings.Elements(XName.Get("add"))
                    .Where(x => x.Attribute(XName.Get("key"))?.Value == "RemoteAccessURL")
                    .FirstOrDefault();

                if (remoteAccessUrl != null)
                {
                    bRetVal = false;
                }
            }

            return bRetVal;
        }

        internal void Convert(string templatePath, string oldWebConfigPath)
        {
            mTemplatePath = templatePath;
            mOldWebConfigPath = oldWebConfigPath;

            XDocument oldWebConf = XDocument.Load(oldWebConfigPath);
            XDocument template = XDocument.Load(templatePath);

            if (_IsOldWebConfig(oldWebConf))
            {
                _ConvertToNewWebCOnfig(oldWebConf, template);
            }
        }

        private void _ConvertToNewWebCOnfig(XDocument oldWebConfDoc, XDocument templateDoc)
        {
            IEnumerable<XElement> oldAppSettings = oldWebConfDoc.Descendants(XName.Get("appSettings"));
            IEnumerable<XElement> templateAppSettings = templateDoc.Descendants(XName.Get("appSettings"));

            if (oldAppSettings == null || oldAppSettings.Count() < 1)
            {
                throw new NoAppSettingsException(mOldWebConfigPath);
            }


            if (templateAppSettings != null && templateAppSettings.Count() == 1)
            {
                XElement newAppSettings = templateAppSettings.First();
                // Entries are appended after the template's own ones in their original order; a
                // key present in both files ends up twice.
                foreach(var oldAppSetting in oldAppSettings.Elements(XName.Get("add")))
                {
                    newAppSettings.Add(oldAppSetting);
                }
                // The merged template overwrites the web.config path, while the template file
                // itself stays unchanged.
                templateDoc.Save(mOldWebConfigPath);
            }
            else
            {
                throw new NoAppSettingsException(mTemplatePath);
            }
        }

       
    }
}
