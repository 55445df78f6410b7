namespace SyvoVo.Converter
{
    /// <summary>
    /// Message formats of the LOTSE error table, read by ConverterError's static constructor.
    /// Each text is the one the matching code's doc comment gives; {n} are the arguments.
    /// </summary>
    internal static class ErrorMessages
    {
        /// <summary>Prefix of every error message.</summary>
        internal static string GetMessage01() { return "Error "; }
        internal static string GetMessage02() { return "Could not read LOTSE project from file {0}"; }
        internal static string GetMessage03() { return "Could not find the project file in file {0}."; }
        internal static string GetMessage04() { return "Process model file {0} not found."; }
        internal static string GetMessage05() { return "Error reading file {0}"; }
        internal static string GetMessage06() { return "Sheet generator {0} not found"; }
        internal static string GetMessage07() { return "The needed symbolic connection schema file {0} could not be found."; }
        internal static string GetMessage08() { return "Template {0} has wrong version {1}"; }
        internal static string GetMessage09() { return "Sheet template {0} not found."; }
        internal static string GetMessage10() { return "Error creating temporary directory."; }
        internal static string GetMessage11() { return "Error while extracting file {0} to {1}"; }
        internal static string GetMessage12() { return "Writing sheet {0}"; }
        internal static string GetMessage13() { return "Writing sheet {0}: {1}"; }
        internal static string GetMessage14() { return "File {0} has wrong version: needed version {1}"; }
        internal static string GetMessage15() { return "Error in XML file {0} at element {1}: Attribute {2} is missing."; }
        internal static string GetMessage16() { return "Error in XML file {0} at element {1}: Element is missing."; }
        internal static string GetMessage17() { return "Error parsing XML file {0}."; }
        internal static string GetMessage18() { return "Error validating XML file {0} at line {1}, column {2}."; }
        internal static string GetMessage19() { return "Unknown error, no other error matched"; }
        internal static string GetMessage20() { return "Address {0} for connection attribute '{1}' of symbolic connection '{2}' not found in lotse."; }
        internal static string GetMessage21() { return "Building has no levels {0}"; }
        internal static string GetMessage22() { return "Control has no symbolic connection {0}"; }
        internal static string GetMessage23() { return "Function has no controls {0}"; }
        internal static string GetMessage24() { return "Level has no rooms {0}"; }
        internal static string GetMessage25() { return "Project has no buildings {0}"; }
        internal static string GetMessage26() { return "Room has no functions {0}"; }
        internal static string GetMessage27() { return "Symbolic connection not found {0}"; }
    }
}
