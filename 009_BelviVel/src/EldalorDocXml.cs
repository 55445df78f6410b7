/*
 * Central string constants for the project XML format: schema namespace URIs and .xsd locations
 * for each version, the current-version aliases, and element, attribute and value tokens, plus
 * date formats and a parser. The arrays at the end pair each namespace with its schema location by
 * index. ReadDateFromStringOrNow is the only method; it turns a date text into a DateTime and
 * falls back to the current time.
 */
using System;
using System.Globalization;
using log4net;

namespace BelviVel
{
  public class EldalorDocXml
  {
    #region Constants
    /// <summary>
    /// Each schema version has a namespace URI and a default .xsd file name. Versions 1.1 to 1.3
    /// also have a short version string, but version 1.0 has none.
    /// </summary>
    public const String SCHEMA_VERSION_1_0 = "http://www.welletra.com/SyvoVo/1.0";
    public const String DEFAULT_SCHEMA_LOCATION_VERSION_1_0 = "SyvoVo_1_0.xsd";

    public const String SCHEMA_VERSION_1_1 = "http://www.welletra.com/SyvoVo/1.1";
    public const String DEFAULT_SCHEMA_LOCATION_VERSION_1_1 = "SyvoVo_1_1.xsd";
    public const string VERSION_1_1 = "1.1";

    public const String SCHEMA_VERSION_1_2 = "http://www.welletra.com/SyvoVo/1.2";
    public const String DEFAULT_SCHEMA_LOCATION_VERSION_1_2 = "SyvoVo_1_2.xsd";
    public const string VERSION_1_2 = "1.2";

    public const String SCHEMA_VERSION_1_3 = "http://www.welletra.com/SyvoVo/1.3";
    public const String DEFAULT_SCHEMA_LOCATION_VERSION_1_3 = "SyvoVo_1_3.xsd";
    public const string VERSION_1_3 = "1.3";

    /// <summary>
    /// The CURRENT_ constants point at version 1.3. Because they are const, their values are copied
    /// into calling assemblies at compile time, so those assemblies must be rebuilt after a change.
    /// </summary>
    public const String CURRENT_SCHEMA_VERSION = SCHEMA_VERSION_1_3;
    public const String CURRENT_DEFAULT_SCHEMA_LOCATION = DEFAULT_SCHEMA_LOCATION_VERSION_1_3;
    public const string CURRENT_VERSION = VERSION_1_3;

    /// <summary>
    /// Token values are case-sensitive literals, so text must match them exactly. The C# name and
    /// the value can differ, as with the control group tokens below.
    /// </summary>
    public const String tokenAuthor = "Author";
    public const String tokenBuildings = "Buildings";
    public const String tokenBuilding = "Building";
    public const String tokenControls = "Controls";
    public const String tokenControl = "Control";
    public const String tokenCreationDate = "CreationDate";
    /// <summary>
    /// The control group tokens hold "Functions" and "Function", so tokenControlGroup and
    /// tokenFunction hold the same string.
    /// </summary>
    public const String tokenControlGroups = "Functions";
    public const String tokenControlGroup = "Function";
    public const String tokenID = "Id";
    /// <summary>
    /// Brace characters, named for the start and end of an ID.
    /// </summary>
    public const String tokenStartID = "{";
    public const String tokenEndID = "}";
    public const String tokenImage = "Image";
    public const String tokenLevels = "Levels";
    public const String tokenLevel = "Level";
    public const String tokenName = "Name";
    public const String tokenAutoName = "AutoName";
    public const String tokenDesc = "Desc";
    public const String tokenPosition = "Position";
    public const String tokenProject = "Project";
    public const String tokenProjectInfo = "ProjectInfo";
    public const String tokenProjectSettings = "ProjectSettings";
    public const String tokenProjectName = "ProjectName";
    public const String tokenRevisionDate = "RevisionDate";
    public const String tokenRooms = "Rooms";
    public const String tokenRoom = "Room";
    public const String tokenType = "Type";
    public const String tokenEvaluationType = "EvaluationType";
    public const String tokenShape = "Shape";
    public const String tokenDefaultDecimalPlaces = "DefaultDecimalPlaces";
    public const String tokenDefaultUnit = "DefaultUnit";
    public const String tokenUnit = "Unit";
    public const String tokenVersion = "Version";

    /// <summary>
    /// The standard XML attribute name for namespace declarations.
    /// </summary>
    public const String tokenXmlns = "xmlns";
    public const String tokenFilter = "Filter";
    public const String tokenCtrlDisplayStates = "CtrlDisplayStates";
    public const String tokenCtrlDisplayState = "CtrlDisplayState";
    public const String tokenCtrlDisplayElement = "CtrlDisplayElement";
    public const String tokenTextBlock = "TextBlock";
    public const String tokenImageBlock = "ImageBlock";
    public const String tokenText = "Text";
    public const String tokenSource = "Source";
    public const String tokenColor = "Color";
    /// <summary>
    /// Boolean values are kept as these lowercase words; EldalorDocControlMode stores
    /// UseKnxStandard as tokenFalse rather than as a bool.
    /// </summary>
    public const String tokenTrue = "true";
    public const String tokenFalse = "false";

    public const String tokenSwitchControl = "SwitchControl";
    public const String tokenRoomTempModeControl = "RoomTempModeControl";
    public const String tokenDimmerControl = "DimmerControl";
    public const String tokenSlatControl = "SlatControl";
    public const String tokenBasicSetPointControl = "BasicSetPointControl";
    public const String tokenMultiReadControl = "MultiReadControl";
    public const String tokenBlindControl = "BlindControl";
    public const String tokenBasicSetPointShiftControl = "BasicSetPointShiftControl";
    public const String tokenBinaryDisplayControl = "BinaryDisplayControl";
    public const String tokenTimeSwitchControls = "TimeSwitchControls";
    public const String tokenTimeSwitchControl = "TimeSwitchControl";
    /// <summary>
    /// The singular and plural tokens differ only by a trailing s, here and in several pairs below,
    /// so swapping them is easy to miss.
    /// </summary>
    public const String tokenCsChart = "CsChartControl";
    public const String tokenCsCharts = "CsChartControls";
    public const String tokenColourControl = "ColourControl";
    public const String tokenTunableWhiteControl = "TunableWhiteControl";
    public const String tokenDimmerKnobControl = "DimmerKnobControl";
    public const String tokenAnalogKnobControl = "AnalogKnobControl";
    public const String tokenAnalogDisplayControl = "AnalogDisplayControl";
    public const String tokenColourDisplayControl = "ColourDisplayControl";
    public const String tokenRoomTempModeSwitchOverControl = "RoomTempModeSwitchOverControl";
    public const String tokenStoreSceneControls = "StoreSceneControls";
    public const String tokenStoreSceneControl = "StoreSceneControl";

    public const string tokenTimeSwitchConfigurations = "TimeSwitchConfigurations";
    public const string tokenTimeSwitchConfiguration = "TimeSwitchConfiguration";
    public const string tokenChannels = "Channels";
    public const string tokenChannel = "Channel";
    public const string tokenNumber = "Number";
    public const string tokenActive = "Active";
    
    public const String tokenCsChartsConfigurations = "CsChartsConfigurations";
    public const String tokenCsChartConfiguration = "CsChartConfiguration";
    
    public const String tokenStoreSceneConfigurations = "StoreSceneConfigurations";
    public const String tokenStoreSceneConfiguration = "StoreSceneConfiguration";

    public const string tokenGroupRanges = "GroupRanges";
    public const string tokenMainGroupRange = "MainGroupRange";
    public const string tokenMiddleGroupRange = "MiddleGroupRange";
    public const string tokenGroupAddress = "GroupAddress";
    public const string tokenAddress = "Address";
    public const string tokenSubType = "SubType";
    public const string tokenDecimalPlaces = "DecimalPlaces";
    public const string tokenAccessRights = "AccessRights";
    /// <summary>
    /// Access rights use the short codes "r", "w" and "rw"; "rw" is its own constant, not built
    /// from the other two.
    /// </summary>
    public const string tokenAccessRight_Read = "r";
    public const string tokenAccessRight_Write = "w";
    public const string tokenAccessRight_ReadWrite = "rw";
    
    public const string tokenMainGroup = "MainGroup";
    public const string tokenMiddleGroup = "MiddleGroup";
    public const string tokenSubGroup = "SubGroup";
    public const string tokenAttribute = "Attribute";

    public const string tokenSymbolicConnection = "SymbolicConnection";
    public const string tokenConnections = "Connections";
    public const string tokenConnection = "Connection";
    public const string tokenKnxGaConnection = "KnxGaConnection";
    public const string tokenWeatherValues = "WeatherValues";
    public const string tokenWeatherAnalogValue = "WeatherAnalogValueControl";
    public const string tokenWeatherBinaryValue = "WeatherBinaryValueControl"; 
    public const string tokenWeatherPlaceholder = "WeatherPlaceholder";
    
    /// <summary>
    /// These are four separate names: current minimum and maximum, and their defaults.
    /// </summary>
    public const string tokenMinValue = "MinValue";
    public const string tokenMaxValue = "MaxValue";
    public const string tokenDefaultMinValue = "DefaultMinValue";
    public const string tokenDefaultMaxValue = "DefaultMaxValue";
    public const string tokenStepWidth = "StepWidth";
    public const string tokenSymmetricOffsetSize = "SymmetricOffsetSize";
    public const string tokenStepSize = "StepSize";

    /// <summary>
    /// Header, Footer and Favourites match the parts that EldalorDocSheetConfiguration builds; its
    /// footer is created with the literal name "Footer".
    /// </summary>
    public const string tokenDisplayName = "DisplayName";
    public const string tokenSheetConfiguration = "SheetConfiguration";
    public const string tokenFunctionConfs = "FunctionConfs";
    public const string tokenFunctionConf = "FunctionConf";
    public const string tokenFavourites = "Favourites";
    public const string tokenHeader = "Header";
    public const string tokenBackButton = "BackButton";
    public const string tokenBackButtonLabel = "BackButtonLabel";
    public const string tokenShowDate = "ShowDate";
    public const string tokenShowTime = "ShowTime";
    public const string tokenFooter = "Footer";
    public const string tokenFooterLeft = "FooterLeft";
    public const string tokenFooterCenter = "FooterCenter";
    public const string tokenFooterRight = "FooterRight";
    public const string tokenHome = "Home";
    public const string tokenToggle = "Toggle";
    public const string tokenBack = "Back";
    public const string tokenFunction = "Function";
    public const string tokenSheet = "Sheet";
    public const string tokenPlaceholder = "Placeholder";
    public const string tokenShowSiedleDoorCom = "ShowSiedleDoorCom";
    public const string tokenHideSiedleDoorCom = "HideSiedleDoorCom";

    public const String tokenQuickLink = "QuickLink";
    public const String tokenQuickLinks = "QuickLinks";
    public const String tokenFunctionType = "FctType";
    public const String tokenFont = "Font";
    
    /// <summary>
    /// Value tokens for connection type and connection source. tokenSymbolic and
    /// tokenSourceSymbolicConnection share the value "symbolic", so text equal to one also equals
    /// the other.
    /// </summary>
    public const String tokenPlaceholderSiteText             = "PlaceholderSiteText";
    public const String tokenDefaultConnectionType           = "DefaultConnectionType";
    public const String tokenSymbolic                        = "symbolic";
    public const String tokenDirect                          = "direct";
    public const String tokenSourceSymbolicConnection        = "symbolic";
    public const String tokenUser                            = "user";
    public const String tokenAuto                            = "auto";
    public const String tokenImport                          = "import";
    public const String tokenEmbeddedUrl                     = "embeddedUrl";
    public const String tokenDynamicImage                    = "dynamicImage";
    public const String tokenEmbeddedUrlSites                = "EmbeddedUrlSites";
    public const String tokenEmbeddedUrlSite                 = "EmbeddedUrlSite";
    public const String tokenEmbeddedUrlControl              = "EmbeddedUrlControl";
    public const String tokenFunctionName                    = "FunctionName";
    public const String tokenUrl                             = "Url";
    public const String tokenUpdateIntervalInMillis          = "UpdateIntervalInMillis";
    public const String tokenAddTimestamp                    = "AddTimestamp";
    public const String tokenTimestampSeparator              = "TimestampSeparator";
    public const String tokenPreferredCountOfVisibleElementsAtOnce = "PreferredCountOfVisibleElementsAtOnce";
    public const String tokenStatusSites                     = "StatusSites";
    public const String tokenStatusSite                      = "StatusSite";
    public const String tokenCentralSites                    = "CentralSites";
    public const String tokenCentralSite                     = "CentralSite";
    #endregion

    #region Date Helper    
    /// <summary>
    /// Dates are written with s_WriteDateTimeFormat: a four-digit year, two-digit fields and
    /// seconds. s_ReadToDateTimeFormat is a day.month.year form without seconds and is among the
    /// formats accepted on reading.
    /// </summary>
    public static readonly string s_WriteDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    public static readonly string s_ReadToDateTimeFormat = "dd.MM.yyyy HH:mm";
    /// <summary>
    /// The formats that ReadDateFromStringOrNow tries. The write format comes first, so written
    /// dates read back. The next seven allow a one-digit month, day or hour in the same layout, and
    /// the last accepts the day.month.year form with minutes only.
    /// </summary>
    public static readonly string[] s_DateTimeFormats = {s_WriteDateTimeFormat
                                                         ,"yyyy-M-d HH:mm:ss" 
                                                         ,"yyyy-MM-d HH:mm:ss" 
                                                         ,"yyyy-M-dd HH:mm:ss"
                                                         ,"yyyy-MM-dd H:mm:ss"
                                                         ,"yyyy-M-d H:mm:ss" 
                                                         ,"yyyy-MM-d H:mm:ss" 
                                                         ,"yyyy-M-dd H:mm:ss" 
                                                         ,s_ReadToDateTimeFormat 
                                                        };

    /// <summary>
    /// Trims the input, then ParseExact tries every format with the invariant culture. Any failure,
    /// such as a FormatException or a NullReferenceException from Trim on null input, is logged as
    /// a warning, and the DateTime.Now taken before the attempt is returned. Callers therefore
    /// cannot tell a bad string from a real current time. A parsed result has Kind Unspecified,
    /// while the fallback has Kind Local.
    /// </summary>
    public static DateTime ReadDateFromStringOrNow(string dateString)
    {
      DateTime result = DateTime.Now;
      try
      {
        result = DateTime.ParseExact(dateString.Trim(), s_DateTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
      }
      catch (Exception e)
      {
        log.Warn(e);
      }
      return result;
    }    
    #endregion

    /// <summary>
    /// Static fields initialise in textual order, but log is read only inside
    /// ReadDateFromStringOrNow, which runs after type initialisation is complete, so log is set
    /// before its first use.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(typeof(EldalorDocXml));

    /// <summary>
    /// SCHEMA_VERSIONS and DEFAULT_SCHEMA_LOCATIONS are parallel arrays: index 0 is version 1.0 and
    /// index 3 is version 1.3. Both must keep the same order and length, and the current version is
    /// the last entry.
    /// </summary>
    public static string[] SCHEMA_VERSIONS = {
      SCHEMA_VERSION_1_0
      , SCHEMA_VERSION_1_1
      , SCHEMA_VERSION_1_2
      , SCHEMA_VERSION_1_3
    };
    public static string[] DEFAULT_SCHEMA_LOCATIONS = {
      DEFAULT_SCHEMA_LOCATION_VERSION_1_0
      , DEFAULT_SCHEMA_LOCATION_VERSION_1_1
      , DEFAULT_SCHEMA_LOCATION_VERSION_1_2
      , DEFAULT_SCHEMA_LOCATION_VERSION_1_3
    };

  }

}
