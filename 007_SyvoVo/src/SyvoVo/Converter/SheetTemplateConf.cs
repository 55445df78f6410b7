using System.Collections.Generic;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Contains the configuration for a single sheet template.
    /// </summary>
    public class SheetTemplateConf
    {
        /// <summary>
        /// GenerateFuncOverviewSheet, HasRightSideList and ForceCenterHomeButton are not assigned
        /// here, so they start as false.
        /// </summary>
        public SheetTemplateConf()
        {
            // Every template defaults to the sheet XML file name defined in Settings, unless its
            // configuration overrides it.
            TargetSheetXmlName = Settings.s_SheetXmlName_3_2_x;
            Folder = s_DefaultFolder;
            SupportsOption_GenerateControlGroupList = false;
            // Zero quicklink slots means no quicklinks on either side until the template
            // configuration sets a count.
            MaxQuicklinkSlotsLeft = 0;
            MaxQuicklinkSlotsRight = 0;
            GenerateFavSheet = false;
            UseOnlyLeftList = false;
            PreProcessQuickLinkLists = false;
            UseFavToggleBack = false;
            // These four collections are created once here and have private setters, so they are
            // never null. Configuration readers fill them in place.
            ForceQLs_Left = new List<string>();
            ForceQLs_Right = new List<string>();
            IgnoreQLs = new HashSet<string>();
            PreferQLs = new HashSet<string>();
            // The weather sheet shows one column and one line by default, so a template without
            // these settings displays one cell at a time.
            WeatherSheet_VisibleColumnCount = 1;
            WeatherSheet_VisibleLineCount = 1;
            // Unlike the quicklink collections, this list has a public setter, so it can be
            // replaced or set to null after construction.
            EmbeddedSiteConfsList = new List<EmbeddedSiteConfs>();
        }
        
        /// <summary>
        /// Optional folder name for selecting for which VisuDok version(s) this template is. This can be used
        /// to distinguish between template/vorlage variants. XML representation of sheets changes from VisuDok version to version.    
        /// </summary>
        public const string s_DefaultFolder = "default";

        private string _targetSheetXmlName;
        public string TargetSheetXmlName
        {
            get { return _targetSheetXmlName; }
            set { _targetSheetXmlName = value; }
        }

        /// <summary>
        /// Defaults to s_DefaultFolder rather than null, so a template is tied to the "default"
        /// subdirectory unless it is configured otherwise.
        /// </summary>
        private string _folder;
        /// <summary>
        /// This sheet is valid for the subdirectory defined here. Leave it to null or string.Empty if the template is for every
        /// VisuDok version.
        /// </summary>
        public string Folder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        private bool _supportsOption_GenerateControlGroupList;
        public bool SupportsOption_GenerateControlGroupList
        {
            get { return _supportsOption_GenerateControlGroupList; }
            set { _supportsOption_GenerateControlGroupList = value; }
        }

        private int _maxQuicklinkSlotsLeft;
        public int MaxQuicklinkSlotsLeft
        {
            get { return _maxQuicklinkSlotsLeft; }
            set { _maxQuicklinkSlotsLeft = value; }
        }

        private int _maxQuicklinkSlotsRight;
        public int MaxQuicklinkSlotsRight
        {
            get { return _maxQuicklinkSlotsRight; }
            set { _maxQuicklinkSlotsRight = value; }
        }

        private bool _generateFavSheet;
        public bool GenerateFavSheet
        {
            get { return _generateFavSheet; }
            set { _generateFavSheet = value; }
        }

        private bool _generateFuncOverviewSheet;
        public bool GenerateFuncOverviewSheet
        {
            get { return _generateFuncOverviewSheet; }
            set { _generateFuncOverviewSheet = value; }
        }

        private bool _hasRightSideList;
        public bool HasRightSideList
        {
            get { return _hasRightSideList; }
            set { _hasRightSideList = value; }
        }

        private bool _forceCenterHomeButton;
        public bool ForceCenterHomeButton
        {
            get { return _forceCenterHomeButton; }
            set { _forceCenterHomeButton = value; }
        }

        private bool _useOnlyLeftList;
        public bool UseOnlyLeftList
        {
            get { return _useOnlyLeftList; }
            set { _useOnlyLeftList = value; }
        }

        private bool _preProcessQuickLinkLists;
        /// <summary>
        /// Whether to automatically correct the quicklink lists if too many navigation
        /// buttons/links are referenced in the quickinks elements of the template.
        /// </summary>
        public bool PreProcessQuickLinkLists
        {
            get { return _preProcessQuickLinkLists; }
            set { _preProcessQuickLinkLists = value; }
        }

        private bool _useFavToggleBack;
        /// <summary>
        /// If there is a favorites list: use only fav toggle navigation button instead of overview.
        /// </summary>
        public bool UseFavToggleBack
        {
            get { return _useFavToggleBack; }
            set { _useFavToggleBack = value; }
        }

        /// <summary>
        /// Forced entries are kept in insertion order as a List. Ignored and preferred entries are
        /// HashSets, so duplicates collapse and order is not kept.
        /// </summary>
        private List<string> _forceQLs_Left;
        /// <summary>
        /// Forced functions for left quicklink list if automatic mode is active.
        /// </summary>
        public List<string> ForceQLs_Left
        {
            get { return _forceQLs_Left; }
            private set { _forceQLs_Left = value; }
        }
        
        private List<string> _forceQLs_Right;
        /// <summary>
        /// Forced functions for right quicklink list if automatic mode is active.
        /// </summary>
        public List<string> ForceQLs_Right
        {
            get { return _forceQLs_Right; }
            private set { _forceQLs_Right = value; }
        }

        private HashSet<string> _ignoreQLs;
        /// <summary>
        /// Ignored functions for both quicklink lists if automatic mode is active.
        /// </summary>
        public HashSet<string> IgnoreQLs
        {
            get { return _ignoreQLs; }
            private set { _ignoreQLs = value; }
        }

        private HashSet<string> _preferQLs;
        /// <summary>
        /// Preferred for both quicklink lists if automatic mode is active.
        /// </summary>
        public HashSet<string> PreferQLs
        {
            get { return _preferQLs; }
            private set { _preferQLs = value; }
        }

        private int _weatherSheet_VisibleColumnCount;
        /// <summary>
        /// Defines how many columns become visible on the weather sheet at once.
        /// </summary>
        public int WeatherSheet_VisibleColumnCount
        {
            get { return _weatherSheet_VisibleColumnCount; }
            set { _weatherSheet_VisibleColumnCount = value; }
        }

        private int _weatherSheet_VisibleLineCount;
        /// <summary>
        /// Defines how many lines become visible on the weather sheet at once.
        /// </summary>
        public int WeatherSheet_VisibleLineCount
        {
            get { return _weatherSheet_VisibleLineCount; }
            set { _weatherSheet_VisibleLineCount = value; }
        }

        private IList<EmbeddedSiteConfs> _embeddedSiteConfsList;
        /// <summary>
        /// Contains configuration for navigator websites and cameras.
        /// </summary>
        public IList<EmbeddedSiteConfs> EmbeddedSiteConfsList
        {
            get { return _embeddedSiteConfsList; }
            set { _embeddedSiteConfsList = value; }
        }
    }
}
