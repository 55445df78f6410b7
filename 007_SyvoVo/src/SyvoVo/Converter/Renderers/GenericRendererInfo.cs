/*
 * Bundles an identifier, a template name and a name-to-value attribute map, and builds that map
 * from a flat argument list of alternating names and values.
 */
using System;
using System.Collections.Generic;

namespace SyvoVo.Converter.Renderers
{
    public class GenericRendererInfo
    {
        #region Private Attributes
        private string _identifier;
        private string _templateName;
        private Dictionary<string, object> _atrribsValues;
        #endregion


        public GenericRendererInfo(string identifier, string templateName, params object[] attribsValues)
        {
            Identifier = identifier;
            TemplateName = templateName;
            AttribsValues = new Dictionary<string, object>();
            // Even slots are keys and odd slots their values, so ("color", 1, "size", 2) yields
            // color→1 and size→2; a repeated name makes Dictionary.Add throw.
            for (int i = 0; i < attribsValues.Length; i+=2)
            {
                AttribsValues.Add((string)attribsValues[i], attribsValues[i + 1]);
            }
        }

        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        public string TemplateName
        {
            get { return _templateName; }
            set { _templateName = value; }
        }

        /// <summary>
        /// The setter replaces the whole map built by the constructor.
        /// </summary>
        public Dictionary<string, object> AttribsValues
        {
            get { return _atrribsValues; }
            set { _atrribsValues = value; }
        }
    }
}
