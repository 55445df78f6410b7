namespace GaltaRia
{
    public class VersionInfo
    {
        public const int MAJOR = 4;
        public const int MINOR = 5;
        public const int BUILT = 0;
        public const int REVISION = 8;
        /// <summary>
        /// The numbers above are not used to build this string, so changing any of them also means
        /// editing this and VERSION_OUTPUT_STRING.
        /// </summary>
        public const string VERSION_STRING = "4.5.0.8";
        public const string REMOTE_ACCESS_VERSION_STRING = "1.0";
        public const string VERSION_OUTPUT_STRING = "4.5.0.8";
        public const string COMPANY_STRING = "Northwind Systems GmbH";
        /// <summary>
        /// Joined at compile time, so this follows any change to COMPANY_STRING.
        /// </summary>
        public const string COPYRIGHT_STRING = "© " + COMPANY_STRING + " 2020";
        public const string BASE_PRODUCT_NAME = "Fabrikam Visu Pro VisServer";
    }
}
