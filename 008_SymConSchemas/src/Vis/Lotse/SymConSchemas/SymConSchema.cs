namespace Vis.Lotse.SymConSchemas
{
    /// <summary>
    /// One pool of a <see cref="SymConSchemaPool"/>: the file it was read from, the resource code
    /// its translated names came from (empty without one) and the schema that queries it.
    /// </summary>
    public sealed class SymConSchema
    {
        private readonly string fileName;
        private readonly string code;
        private readonly SymConSchemaProvider schema;

        internal SymConSchema(string fileName, string code, SymConSchemaProvider schema)
        {
            this.fileName = fileName;
            this.code = code;
            this.schema = schema;
        }

        public string GetFileName()
        {
            return fileName;
        }

        public string GetCode()
        {
            return code;
        }

        public ISymConSchema GetSchema()
        {
            return schema;
        }

        internal SymConSchemaProvider GetProvider()
        {
            return schema;
        }
    }
}
