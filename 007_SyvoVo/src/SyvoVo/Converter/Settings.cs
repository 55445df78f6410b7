using System.IO;
using System;
using log4net;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Contains all settings for a single conversion run.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Contains common look and feel / base directory for file inside the root Navigator project.
        /// File name of the project file of a Navigator project ("project.xml").
        /// </summary>
        public const string s_NavigatorProjectName = "project.xml";
        /// <summary>
        /// Holds name of the special subdirectory which holds all the sheets in a root Navigator project directory.
        /// Itself this subdirectory has the same structure as the whole root Navigator project.
        /// </summary>
        public const string s_SheetSubDirectoryName = "sheets";
        /// <summary>
        /// Holds the file name of a sheet in the root Navigator project.
        /// </summary>
        public const string s_SheetXmlName_3_2_x = "sheet.visdoc4_1.xml";

        /// <summary>
        /// The name of the start sheet.
        /// </summary>
        public const string s_DefaultStartSheetName = "Start";

        /// <summary>
        /// Holds the maximum length of a sheet name.
        /// </summary>
        public const int s_MaxSheetNameLength = 30;

        /// <summary>
        /// Holds the maximum length of a control name.
        /// </summary>
        public const int s_MaxControlNameLength = 30;

        /// <summary>
        /// Holds the maximum length of a tab port name.
        /// </summary>
        public const int s_MaxTabPortNameLength = 30;

        /// <summary>
        /// File name of the per-template configuration that is read into SheetTemplateConf.
        /// </summary>
        public const string s_SheetTemplateConFileName = "TemplateConf.xml";

        /// <summary>
        /// Default font size from text labels in cell controls. Font size for left label.
        /// </summary>
        public const int Default_LabelFontSize = 19;

        /// <summary>
        /// Default font size for value elements in cell controls. Font size for right label.
        /// </summary>
        public const int Default_ValueFontSize = 16;

        /// <summary>
        /// Default font size for name parts in header.
        /// </summary>
        public const int Default_Header_FontSize = 19;

        /// <summary>
        /// Default font size for headline part in header.
        /// </summary>
        public const int Default_Header_HeadLineFontSize = 21;

        //
        // XML configuration IDs
        //

        public const string FUNCTION_TIME_SWITCH = "time_switch";
        
        public const string FUNCTION_CHART = "chart";

        public const string FUNCTION_USER_FUNCS = "user_funcs";
        public const string FUNCTION_USER_FUNCS_PREFIX = "user_func_";

        public const string FUNCTION_STORE_SCENE = "scene_control";

        public const string FUNCTION_WEATHER = "weather";

        public const string FUNCTION_STATUS_PREFIX = "status_";

        public const string FUNCTION_CENTRAL_PREFIX = "central_";

        /// <summary>
        /// Prefixes are matched against the start of function IDs. Any suffix after them names the
        /// individual instance.
        /// </summary>
        public const string FUNCTION_EMBEDDED_URL_SITE_PREFIX = "camera_and_websites_";


        //
        // Action Config names:
        //

        /// <summary>
        /// The Navigator attribute name prefix for all timeswitch controls.
        /// </summary>
        public const string s_GeneratedFp1TimeSwitch_AttrName_Prefix = "Navigator TS16W";
        /// <summary>
        /// The Navigator attribute name prefix for all csarchive control ids.
        /// </summary>
        public const string s_GeneratedCsArchive_AttrName_Prefix = "Navigator CS-Chart";

        /// <summary>
        /// Auto-generated symcon prefix for all symbolic connections we should later convert into templates.
        /// </summary>
        public const string s_ExecStoreSceneSymCon_Prefix = "@default-knx-0 SwitchControl exec_store_scene";
        /// <summary>
        /// The Navigator attribute name prefix for all scene store controls.
        /// </summary>
        public const string s_GeneratedFp1TStoreScene_AttrName_Prefix = "Navigator SSCRM16";

        //
        // Symbol configuration names (in cells):
        //

        public const string s_SymbolConfPrefix = "conf_";

        /// <summary>
        /// These suffixes are appended after s_SymbolConfPrefix and the element name to form cell
        /// symbol configuration keys.
        /// </summary>
        public const string s_SwitchSymbolConfSuffixZero = "_SwitchSymbolZero";

        public const string s_SwitchSymbolConfSuffixOne = "_SwitchSymbolOne";

        public const string s_BinaryDisplaySymbolConfSuffixZero = "_BinaryDisplaySymbolZero";

        public const string s_BinaryDisplaySymbolConfSuffixOne = "_BinaryDisplaySymbolOne";

        #region Attributes

        ///<summary>
        /// Holds a reference to a log4net logger.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Settings));

        /// <summary>
        /// InputFile, ProcessModelFile and OutputDirectory have no default and stay null until the
        /// caller sets them.
        /// </summary>
        private FileInfo _inputFile;
        /// <summary>
        /// Input navigator project file
        /// </summary>
        public FileInfo InputFile
        {
            get { return _inputFile; }
            set { _inputFile = value; }
        }

        private DirectoryInfo _inputSchemaPath;
        /// <summary>
        /// Path where the navigator project file resides in. This is useful if
        /// a visudoc has been unziped in a local directory.
        /// </summary>
        public DirectoryInfo InputSchemaPath
        {
            get { return _inputSchemaPath; }
            set { _inputSchemaPath = value; }
        }

        private FileInfo _processModelFile;
        /// <summary>
        /// Process model file
        /// </summary>
        public FileInfo ProcessModelFile
        {
            get { return _processModelFile; }
            set { _processModelFile = value; }
        }

        private DirectoryInfo _outputDirectory;
        /// <summary>
        /// Directory for output
        /// </summary>
        public DirectoryInfo OutputDirectory
        {
            get { return _outputDirectory; }
            set { _outputDirectory = value; }
        }

        private DirectoryInfo _symConDirectory;
        /// <summary>
        /// Directory for symbolic connections
        /// </summary>
        public DirectoryInfo SymConDirectory
        {
            get { return _symConDirectory; }
            set { _symConDirectory = value; }
        }

        private DirectoryInfo _templateDirectory;
        /// <summary>
        /// Directory for templates
        /// </summary>
        public DirectoryInfo TemplateDirectory
        {
            get { return _templateDirectory; }
            set { _templateDirectory = value; }
        }

        private DirectoryInfo _controlTemplateDirectory;
        /// <summary>
        /// Directory with control templates.
        /// </summary>
        public DirectoryInfo ControlTemplateDirectory
        {
            get { return _controlTemplateDirectory; }
            set { _controlTemplateDirectory = value; }
        }

        private string _domId;
        /// <summary>
        /// Dom ID for referencing points in the building
        /// </summary>
        public string DomId
        {
            get { return _domId; }
            set { _domId = value; }
        }

        private string _sheetPrefix;
        /// <summary>
        /// Prefix for every sheet created. Sheet prefixes are used to distinguish between different hierarchical levels:
        /// B for building, L for level, R for room, F for function and W for weather.
        /// </summary>
        public string SheetPrefix
        {
            get { return _sheetPrefix; }
            set { _sheetPrefix = value; }
        }

        private bool _generateLevelSheets;
        /// <summary>
        /// Generate level sheets
        /// </summary>
        public bool GenerateLevelSheets
        {
            get { return _generateLevelSheets; }
            set { _generateLevelSheets = value; }
        }

        private bool _generateControlGroups;
        /// <summary>
        /// Generate symbolic connection mapping sheets for better debugging
        /// Creates a control group layout for every control and places all symboliv connections onto the screen
        /// so that a pretty debugging of a sheet can be made. This will result in many sheets if many controls are defined.
        /// </summary>
        public bool GenerateControlGroups
        {
            get { return _generateControlGroups; }
            set { _generateControlGroups = value; }
        }

        private bool _automaticProjectGeneration;
        /// <summary>
        /// Whether to automatically generate all sheets or to have a more interactive environment.
        /// </summary>
        public bool AutomaticProjectGeneration
        {
            get { return _automaticProjectGeneration; }
            set { _automaticProjectGeneration = value; }
        }

        private bool _forceGenerateBuildingListSheet;
        /// <summary>
        /// Whether to force the generation of a building overview sheet even if there is only one or no building sheet.
        /// </summary>
        public bool ForceGenerateBuildingListSheet
        {
            get { return _forceGenerateBuildingListSheet; }
            set { _forceGenerateBuildingListSheet = value; }
        }

        private bool _overwriteManualChanges;
        public bool OverwriteManualChanges
        {
            get { return _overwriteManualChanges; }
            set { _overwriteManualChanges = value; }
        }

        private bool _verbose;
        /// <summary>
        /// Whether to print debugging information.
        /// </summary>
        public bool Verbose
        {
            get { return _verbose; }
            set { _verbose = value; }
        }

        private bool _clearOutputDirectory;
        public bool ClearOutputDirectory
        {
            get { return _clearOutputDirectory; }
            set { _clearOutputDirectory = value; }
        }

        private string _startSheetName;
        /// <summary>
        /// The name of the start-sheet.
        /// </summary>
        public string StartSheetName
        {
            get { return _startSheetName; }
            set { _startSheetName = value; }
        }
        /// <summary>
        /// Kept behind internal accessor methods rather than a public property, so only this
        /// assembly can toggle naming.
        /// </summary>
        private bool _namingEnabled;
        #endregion


        #region Constructors
        /// <summary>
        /// Creates a settings instance with default values.
        /// </summary>
        public Settings()
        {
            // These relative paths resolve against the process working directory at the time they
            // are used, not against the executable location.
            InputSchemaPath = new DirectoryInfo(".");
            SymConDirectory = new DirectoryInfo("./resources/symcons");
            TemplateDirectory = new DirectoryInfo("./resources/templates/sheets");
            ControlTemplateDirectory = new DirectoryInfo("./resources/templates/controls");

            GenerateLevelSheets = false;
            GenerateControlGroups = false;
            ForceGenerateBuildingListSheet = false;
            // Naming is enabled by default. ClearOutputDirectory has no assignment and stays at
            // its default of false.
            SetNamingEnabled(true);

            AutomaticProjectGeneration = true;

            Verbose = false;

            // A new GUID is made for each Settings instance, so two runs produce different DomIds
            // unless the caller sets one explicitly.
            DomId = Guid.NewGuid().ToString();

            // Defaults to "Start". The caller can replace it, and the value is not checked against
            // s_MaxSheetNameLength.
            StartSheetName = s_DefaultStartSheetName;

            OverwriteManualChanges = false;
        }
        #endregion


        internal bool GetNamingEnabled()
        {
            return this._namingEnabled;
        }

        internal void SetNamingEnabled(bool value)
        {
            this._namingEnabled = value;
        }
    }
}
