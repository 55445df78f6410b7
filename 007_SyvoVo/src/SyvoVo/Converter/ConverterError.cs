using System;
using System.Collections.Generic;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Error class holding an error text and the error type in form of a number
    /// according to LOTSE error table.
    /// </summary>
    public class ConverterError
    {
        /// <summary>
        /// Prefix of every error message.
        /// </summary>
        public static int ERROR_CODE = 1;      
        
        /// <summary>
        /// 1001: Unknown error, no other error matched
        /// Arguments: NONE
        /// Part of ERROR_CLASS
        /// </summary>
        public static int UNKNOWN_ERROR = 2;
        
        /// <summary>
        /// 1002: Could not read LOTSE project from file {0}
        /// Arguments: Filename of project.xml
        /// Part of ERROR_CLASS
        /// </summary>
        public static int ERROR_COULD_NOT_READ_LOTSE_PROJECT_ARG0_FILENAME = 3;
        
        /// <summary>
        /// 1003: Process model file {0} not found.
        /// Arguments: Filename of ProcessModelFile
        /// Part of ERROR_CLASS
        /// </summary>
        public static int ERROR_PROCESS_MODEL_NOT_FOUND_ARG0_FILENAME = 4;
        
        /// <summary>
        /// 1004: The needed symbolic connection schema file {0} could not be found.
        /// </summary>
        public static int ERROR_SYMBOLIC_CONNECTION_SCHEMA_NOT_FOUND_ARG0_FILENAME = 5;
        
        /// <summary>
        /// 1005: Sheet template {0} for sheet cvl not found.
        /// Arguments: Sheet template cvl
        /// Part of ERROR_CLASS
        /// </summary>
        public static int ERROR_TEMPLATE_NOT_FOUND_ARG0_NAME = 6;
        
        /// <summary>
        /// 1006: Sheet generator {0} not found
        /// Arguments: class name of sheet generator
        /// Part of ERROR_CLASS
        /// </summary>
        public static int ERROR_SHEET_GENERATOR_NOT_FOUND_ARG0_NAME = 7;

        /// <summary>
        /// 1007: Writing sheet {0} 
        /// Arguments: Name of the VisuDok sheet
        /// </summary>
        public static int ERROR_WRITING_SHEET_ARG0_NAME = 8;

        /// <summary>
        /// 1008: Writing sheet {0}: {1}
        /// Arguments: Name of the VisuDok sheet, exception string
        /// </summary>
        public static int ERROR_WRITING_SHEET_ARG0_NAME_ARG1_ERRORS = 9;

        /// <summary>
        /// 1009: Error creating temporiary directory.
        /// Arguments: None
        /// </summary>
        public static int ERROR_WHILE_CREATING_TEMPORY_DIRECTORY = 10;

        /// <summary>
        /// 1010: Error while extracting file {0} to {1}
        /// Arguments: File, Target
        /// </summary>
        public static int ERROR_WHILE_UNZIPPING_ARG0_ZIPFILE_ARG1_TARGET = 11;

        /// <summary>
        /// 1011: Could not find project.xml in file {0}.
        /// Arguments: Zip navigator project file
        /// </summary>
        public static int ERROR_FILE_IS_NO_NAVIGATOR_PROJECT_ARG0_FILE = 12;

        /// <summary>
        /// 1011: Error reading file {0}
        /// Arguments: Name of the file
        /// </summary>
        public static int ERROR_READING_FILE_ARG0_NAME = 13;

        /// <summary>
        ///  1012: Template {0} has wrong version {1}
        /// </summary>
        public static int ERROR_TEMPLATE_HAS_WRONG_VERSION_ARG0_NAME_ARG1_NEEDVERSION = 14;

        /// <summary>
        /// 1090: Error parsing XML file {0}.
        /// </summary>
        public static int ERROR_XML_PARSE_ARG0_FILENAME = 90;

        /// <summary>
        /// 1091: Error validating XML file {0} at line {1}, column {2}.
        /// </summary>
        public static int ERROR_XML_SCHEMA_VALIDATION_ARG0_FILENAME_ARG1_LINE_ARG2_COLUMN = 91;

        /// <summary>
        /// 1092: Error in XML file {0} at element {1}: Element is missing.
        /// </summary>
        public static int ERROR_XML_MISSING_ELEMENT_ARG0_FILE_ARG1_ELEMENT = 92;

        /// <summary>
        /// 1093: Error in XML file {0} at element {1}: Attribute {2} is missing.
        /// </summary>
        public static int ERROR_XML_MISSING_ATTRIBUTE_ARG0_FILE_ARG1_ATTRIBUTE = 93;

        /// <summary>
        ///  1094: File {0} has wrong version: needed version {1}
        /// </summary>
        public static int ERROR_WRONG_VERSION_ARG0_FILE_ARG1_NEEDVERSION = 94;

        /// <summary>
        /// 2001: Project has no buildings {0}
        /// Arguments: Name of the project
        /// Part of WARNING_CLASS
        /// </summary>
        public static int WARNING_PROJECT_HAS_NO_BUILDINGS_ARG0_NAME = 101;

        /// <summary>
        /// 2002: Building has no levels {0}
        /// Arguments: Name of the building
        /// </summary>
        public static int WARNING_BUILDING_HAS_NO_LEVELS_ARG0_NAME = 102;

        /// <summary>
        /// 2003: Level has no rooms {0}
        /// Arguments: Name of the level
        /// </summary>
        public static int WARNING_LEVEL_HAS_NO_ROOMS_ARG0_NAME = 103;

        /// <summary>
        /// 2004: Room has no functions {0}
        /// Arguments: Name of the room
        /// </summary>
        public static int WARNING_ROOM_HAS_NO_FUNCTIONS_ARG0_NAME = 104;

        /// <summary>
        /// 2005: Function has no controls {0}
        /// Arguments: Name of the function
        /// </summary>
        public static int WARNING_FUNCTION_HAS_NO_CONTROLS_ARG0_NAME = 105;

        /// <summary>
        /// 2006: Control has no symbolic connection {0}
        /// Arguments: Name of the control
        /// </summary>
        public static int WARNING_CONTROL_HAS_NO_SYM_CON_ARG0_NAME = 106;

        /// <summary>
        /// 2007: Symbolic connection not found {0}
        /// Arguments: name of the symbolic connection
        /// </summary>
        public static int WARNING_SYM_CON_NOT_FOUND_ARG0_NAME = 107;

        /// <summary>
        /// 2008: Address {0} for connection attribute '{1}' of symbolic connection '{2}' not found in lotse.
        /// Arguments: name of the address, name of the connection attribute, name of the symbolic connection
        /// </summary>
        public static int WARNING_ADDRESS_INFO_NOT_FOUND_ARG0_ADDRESSINFO_ARG1_CONATTR_ARG2_SYMCONNAME = 108;

        #region Private attributes
        
        /// <summary>
        /// Maps error numbers to error messages
        /// </summary>
        internal static Dictionary<int, string> MessageTemplates = new Dictionary<int, string>();
        private int _errorCode;
        private string _errorText;
        private Exception _innerException;

        #endregion


        #region Constructors
        
        /// <summary>
        /// Use this constructor to initialize error code and alternative message
        /// from error message table.
        /// Subsitution variables for values are used from 0 to n.
        /// {n} = Additional information, set through parameter args. Starting value for argument list is set to 0.
        /// </summary>
        /// <param name="errorCode">Error number from error number table</param>
        /// <param name="args">List of arguments in the right order for message substitution.</param>
        public ConverterError(int errorCode, params string[] args)
        {
            // The text is built before the code is stored, so Message already carries the prefix,
            // the code and the substituted arguments when the constructor returns.
            _errorText = BuildMessage(errorCode, args);
            _errorCode = errorCode;
        }

        /// <summary>
        /// Use this constructor to initialize error code and alternative message
        /// from error message table.
        /// Subsitution variables for values are used from 0 to n.
        /// {n} = Additional information, set through parameter args. Starting value for argument list is set to 0.
        /// </summary>
        /// <param name="errorCode">Error number from error number table</param>
        /// <param name="innerException">Exception which should be stored in this error instance.</param>
        /// <param name="args">Parameter list for substitution variables.</param>
        public ConverterError(int errorCode, Exception innerException, params string[] args)
        {
            // Same as the other constructor, but also keeps the causing exception, which may be
            // null.
            _errorText = BuildMessage(errorCode, args);
            _innerException = innerException;
            _errorCode = errorCode;
        }
        #endregion

        /// <summary>
        /// Static constructor which initializes all error messages
        /// </summary>
        static ConverterError()
        {
            // Static field initializers run before this constructor, so MessageTemplates already
            // exists here. Each key is one of the public code fields, and the indexer overwrites,
            // so two codes sharing a value would leave only the later message.
            MessageTemplates[ERROR_CODE] = ErrorMessages.GetMessage01();

	        // BuildMessage falls back to this entry for any code missing from the table, so it
	        // must always be present.
	        MessageTemplates[UNKNOWN_ERROR] = ErrorMessages.GetMessage19();

	        MessageTemplates[ERROR_COULD_NOT_READ_LOTSE_PROJECT_ARG0_FILENAME] = ErrorMessages.GetMessage02();

	        MessageTemplates[ERROR_PROCESS_MODEL_NOT_FOUND_ARG0_FILENAME] = ErrorMessages.GetMessage04();

	        MessageTemplates[ERROR_SYMBOLIC_CONNECTION_SCHEMA_NOT_FOUND_ARG0_FILENAME] = ErrorMessages.GetMessage07();

	        MessageTemplates[ERROR_TEMPLATE_NOT_FOUND_ARG0_NAME] = ErrorMessages.GetMessage09();

	        MessageTemplates[ERROR_SHEET_GENERATOR_NOT_FOUND_ARG0_NAME] = ErrorMessages.GetMessage06();
            
            MessageTemplates[ERROR_WRITING_SHEET_ARG0_NAME] = ErrorMessages.GetMessage12();
            MessageTemplates[ERROR_WRITING_SHEET_ARG0_NAME_ARG1_ERRORS] = ErrorMessages.GetMessage13();
            MessageTemplates[ERROR_WHILE_CREATING_TEMPORY_DIRECTORY]
		        = ErrorMessages.GetMessage10();
            MessageTemplates[ERROR_WHILE_UNZIPPING_ARG0_ZIPFILE_ARG1_TARGET]
		        = ErrorMessages.GetMessage11();
            MessageTemplates[ERROR_FILE_IS_NO_NAVIGATOR_PROJECT_ARG0_FILE]
		        = ErrorMessages.GetMessage03();
            MessageTemplates[ERROR_READING_FILE_ARG0_NAME]
		        = ErrorMessages.GetMessage05();
            MessageTemplates[ERROR_TEMPLATE_HAS_WRONG_VERSION_ARG0_NAME_ARG1_NEEDVERSION]
		        = ErrorMessages.GetMessage08();
                

	        MessageTemplates[WARNING_PROJECT_HAS_NO_BUILDINGS_ARG0_NAME]
		        = ErrorMessages.GetMessage25();
            MessageTemplates[WARNING_BUILDING_HAS_NO_LEVELS_ARG0_NAME]
		        = ErrorMessages.GetMessage21();
            MessageTemplates[WARNING_LEVEL_HAS_NO_ROOMS_ARG0_NAME]
		        = ErrorMessages.GetMessage24();
            MessageTemplates[WARNING_ROOM_HAS_NO_FUNCTIONS_ARG0_NAME]
		        = ErrorMessages.GetMessage26();
            MessageTemplates[WARNING_FUNCTION_HAS_NO_CONTROLS_ARG0_NAME]
		        = ErrorMessages.GetMessage23();
            MessageTemplates[WARNING_CONTROL_HAS_NO_SYM_CON_ARG0_NAME]
		        = ErrorMessages.GetMessage22();
            MessageTemplates[WARNING_SYM_CON_NOT_FOUND_ARG0_NAME]
		        = ErrorMessages.GetMessage27();
            MessageTemplates[WARNING_ADDRESS_INFO_NOT_FOUND_ARG0_ADDRESSINFO_ARG1_CONATTR_ARG2_SYMCONNAME]
		        = ErrorMessages.GetMessage20();

            MessageTemplates[ERROR_XML_PARSE_ARG0_FILENAME]
                = ErrorMessages.GetMessage17();
            MessageTemplates[ERROR_XML_SCHEMA_VALIDATION_ARG0_FILENAME_ARG1_LINE_ARG2_COLUMN]
                = ErrorMessages.GetMessage18();
            MessageTemplates[ERROR_XML_MISSING_ELEMENT_ARG0_FILE_ARG1_ELEMENT]
                = ErrorMessages.GetMessage16();
            MessageTemplates[ERROR_XML_MISSING_ATTRIBUTE_ARG0_FILE_ARG1_ATTRIBUTE]
                = ErrorMessages.GetMessage15();
            MessageTemplates[ERROR_WRONG_VERSION_ARG0_FILE_ARG1_NEEDVERSION]
                = ErrorMessages.GetMessage14();
        }

        #region Private Methods
        
        /// <summary>
        /// Static helper method to resolve the error text
        /// </summary>
        /// <param name="errorCode">Error constant from table</param>
        /// <param name="args">String list with argument strings</param>
        /// <returns>Returns formated error text combined with error code and error class in single string</returns>
        internal static string BuildMessage(int errorCode, string[] args)
        {
            // The code is always placed in the result as given, even when it has no template. For
            // example, code 55 gives the prefix, then "55: ", then the UNKNOWN_ERROR text.
            string errorText = null;
            if (MessageTemplates.TryGetValue(errorCode, out errorText))
            {
                // If the template expects more placeholders than args supplies, or has a malformed
                // placeholder, string.Format throws. The exception is swallowed, and the
                // unformatted template text is used instead.
                try
                {
                    // With args empty, a template without placeholders comes back unchanged. A
                    // template with placeholders falls into the catch.
                    errorText = string.Format(errorText, args);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // The args are ignored here, because the fallback text is not formatted.
                errorText = MessageTemplates[UNKNOWN_ERROR];
            }

            // This lookup assumes the static constructor filled ERROR_CODE. Without that entry it
            // throws KeyNotFoundException.
            return MessageTemplates[ERROR_CODE]
                + errorCode.ToString() + ": " + errorText;
        }
        #endregion


        #region Public Properties

        /// <summary>
        /// Gets the error code from error number table.
        /// </summary>
        public int ErrorCode
        {
            get { return _errorCode; ; }
        }

        /// <summary>
        /// Gets the error message according to substitutions
        /// </summary>
        public string Message
        {
            get { return _errorText; }
        }

        /// <summary>
        /// Returns an exception which contains the root cause of this error 
        /// </summary>
        public Exception InnerException
        {
            get { return _innerException; }
        }
        #endregion
    }
}
