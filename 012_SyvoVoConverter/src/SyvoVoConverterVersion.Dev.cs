/*
 * Holds compile-time version and display constants for the converter; being const, their values
 * are copied into referencing assemblies at build.
 */
using System;

namespace SyvoVo.Converter
{
    public class VersionInfo
    {
        public const int MAJOR = 4;
        public const int MINOR = 5;
        public const int BUILT = 0;
        public const int REVISION = 0;
        /// <summary>
        /// Repeats MAJOR.MINOR.BUILT.REVISION by hand, so update it whenever they change.
        /// </summary>
        public const String VERSION_STRING = "4.5.0.0";
        public const String DIALOG_ADD_TO_VERSION_STRING = "";
        public const string COMPANY_STRING = "NORTHWIND CONTROLS LTD.";
        public const string COPYRIGHT_STRING = "Copyright © NORTHWIND CONTROLS LTD. 2020";
    }
}
