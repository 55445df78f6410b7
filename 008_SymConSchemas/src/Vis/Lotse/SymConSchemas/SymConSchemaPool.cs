using System;
using System.Collections.Generic;
using System.IO;

namespace Vis.Lotse.SymConSchemas
{
    /// <summary>
    /// The SymCon pools of a directory, read against SymConSchemaPool.xsd in the same directory.
    /// Every pool file (*.xml) is read once per resource dictionary beside it
    /// (&lt;pool&gt;.Resource.&lt;code&gt;.resx), or once without translated names when it has none. All
    /// pools read are general schemas.
    /// </summary>
    public class SymConSchemaPool
    {
        /// <summary>
        /// The schema type of the pools read from the SymCon directory.
        /// </summary>
        public static readonly string e_GeneralSchema = "General";

        /// <summary>
        /// The file name of the default pool in the SymCon directory.
        /// </summary>
        public static readonly string s_DefaultSchema = "SymConPool.xml";

        // the installation variant, its number and the tag name origin every schema is configured with
        private static readonly string s_DefaultInstVariant = "common";
        private static readonly int n_DefaultInstVariantId = 0;
        private static readonly string s_DefaultTagNameOrigin = string.Empty;

        private readonly IDictionary<string, List<SymConSchema>> schemas = new Dictionary<string, List<SymConSchema>>();

        /// <summary>
        /// The load error of the last pool that could not be read (e.g. an XmlSchemaValidationException
        /// or XmlException), or null.
        /// </summary>
        public Exception ReaderException { get; private set; }

        /// <summary>
        /// Reads the pools of a directory. A pool that cannot be read is left out, and its error is
        /// kept as <see cref="ReaderException"/>.
        /// </summary>
        /// <param name="symConDirectory">The directory of the pools and of SymConSchemaPool.xsd.</param>
        public void EnumerateSchemaTypes(string symConDirectory)
        {
            schemas.Clear();
            ReaderException = null;

            List<SymConSchema> general = new List<SymConSchema>();
            schemas[e_GeneralSchema] = general;

            if (!Directory.Exists(symConDirectory))
            {
                ReaderException = new DirectoryNotFoundException(symConDirectory);
                return;
            }

            string[] poolFiles = Directory.GetFiles(symConDirectory, "*.xml");
            Array.Sort(poolFiles, StringComparer.Ordinal);
            foreach (string poolFile in poolFiles)
            {
                string resourcePrefix = Path.GetFileNameWithoutExtension(poolFile) + ".Resource.";
                string[] resourceFiles = Directory.GetFiles(symConDirectory, resourcePrefix + "*.resx");
                Array.Sort(resourceFiles, StringComparer.Ordinal);

                if (resourceFiles.Length == 0)
                {
                    AddSchema(general, poolFile, string.Empty, new SymConReader(poolFile, symConDirectory));
                }
                foreach (string resourceFile in resourceFiles)
                {
                    string code = Path.GetFileNameWithoutExtension(resourceFile).Substring(resourcePrefix.Length);
                    AddSchema(general, poolFile, code, new SymConReader(poolFile, symConDirectory, code));
                }
            }
        }

        private void AddSchema(List<SymConSchema> list, string poolFile, string code, SymConReader reader)
        {
            ModuleModel model = reader.LoadModel(false);
            if (model != null)
            {
                list.Add(new SymConSchema(poolFile, code, new SymConSchemaProvider(model)));
            }
            else if (reader.GetLoadError() != null)
            {
                ReaderException = reader.GetLoadError();
            }
        }

        /// <summary>
        /// Configures every schema with the default installation variant ("common", number 0) and
        /// an empty tag name origin, so its sym con strings start with
        /// &lt;pool name&gt;&lt;sep&gt;common&lt;sep&gt;0.
        /// </summary>
        public void ConfigureDefaults()
        {
            foreach (List<SymConSchema> list in schemas.Values)
            {
                foreach (SymConSchema schema in list)
                {
                    schema.GetProvider().Configure(s_DefaultInstVariant, n_DefaultInstVariantId, s_DefaultTagNameOrigin);
                }
            }
        }

        /// <summary>
        /// The schemas of a schema type; an empty list for an unknown type.
        /// </summary>
        public IList<SymConSchema> GetSchemas(string schemaType)
        {
            List<SymConSchema> list;
            if (schemas.TryGetValue(schemaType, out list))
            {
                return list.AsReadOnly();
            }
            return new List<SymConSchema>().AsReadOnly();
        }

        /// <summary>
        /// The first schema of a schema type that parses the sym con string, or null.
        /// </summary>
        public ISymConSchema GetSchemaForSymCon(string schemaType, string symCon)
        {
            foreach (SymConSchema schema in GetSchemas(schemaType))
            {
                string category, name, variant;
                int number;
                if (schema.GetSchema().ParseSymCon(symCon, out category, out name, out number, out variant))
                {
                    return schema.GetSchema();
                }
            }
            return null;
        }
    }
}
