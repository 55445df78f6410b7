/*
 * Assigns every element of a navigation project an export label and a sheet name, and stores both
 * in maps for later lookup. ApplyProject runs the whole pass. It escapes some project texts in
 * place and filters the sheet prefix. It then numbers the building, level, room, control-group and
 * control tree, the favourites and the functions. Next it builds the quick-link footers for the
 * four sheet kinds and labels the chart, timer, scene, weather and site lists. Empty containers
 * add warnings to the converter result. The Get* lookups only work for elements that this pass,
 * RegisterLabel or AssignQuickLinkName has registered.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BelviVel;
using log4net;
using Vis.Lotse.SymConSchemas;
using SyvoVo.Converter;

/// <summary>
/// Prepares a navigation project for export by assigning every element a short key (m_LabelDict) and
/// a sheet name (m_SheetNameDict). It also builds the per-sheet-kind footers, and collects
/// warnings in the converter result. ApplyProject must run before any of the lookup methods.
/// </summary>
internal sealed class SheetDocumentBuilder
{
	private static readonly ILog log = LogManager.GetLogger(typeof(SheetDocumentBuilder));

	/// <summary>
	/// Resource-backed prefixes. ZIP_PREFIX starts site, control and list-item labels, QL_PREFIX
	/// starts quick-link labels, and FAV_PREFIX, FUNC_PREFIX, FUNC_LINK_PREFIX and HOME_PREFIX go
	/// into sheet names and keys.
	/// </summary>
	private static readonly string ZIP_PREFIX = StringResources.GetString(47989559);
	private static readonly string FAV_PREFIX = StringResources.GetString(47989567);
	private static readonly string FUNC_PREFIX = StringResources.GetString(47989513);
	private static readonly string FUNC_LINK_PREFIX = StringResources.GetString(47989523);
	private static readonly string QL_PREFIX = StringResources.GetString(47989531);
	private static readonly string FUNC_CG_PREFIX = StringResources.GetString(47989559);
	private static readonly string HOME_PREFIX = StringResources.GetString(47989731);
	private static readonly string SEPERATOR = StringResources.GetString(47989739);
	/// <summary>
	/// ALLOWED_CHARS is an allow-list used by SheetPrefixCharFilter for labels and keys;
	/// FORBIDDEN_CHARS is a deny-list used by FilterForbiddenChars for sheet names, so sheet names
	/// can keep characters that labels drop.
	/// </summary>
	private static readonly string ALLOWED_CHARS = StringResources.GetString(47989747);
	private static readonly string FORBIDDEN_CHARS = StringResources.GetString(47989689);
	// some special utf-8 chars (german)
	private static readonly IDictionary<char, string> m_UtfUmlautMap = new Dictionary<char, string>()
	{
		{ 'ä', StringResources.GetString(47989641) }, { 'Ä', StringResources.GetString(47989650) }, { 'ö', StringResources.GetString(47989659) }, { 'Ö', StringResources.GetString(47989348) }, { 'ü', StringResources.GetString(47989357) }, { 'Ü', StringResources.GetString(47989366) }, { 'ß', StringResources.GetString(47989375) }, { 'â', StringResources.GetString(47989320) }, { 'á', StringResources.GetString(47989320) }, { 'à', StringResources.GetString(47989320) }, { 'ê', StringResources.GetString(47989328) }, { 'é', StringResources.GetString(47989328) }, { 'è', StringResources.GetString(47989328) }, { 'î', StringResources.GetString(47989336) }, { 'í', StringResources.GetString(47989336) }, { 'ì', StringResources.GetString(47989336) }, { 'ô', StringResources.GetString(47989280) }, { 'ó', StringResources.GetString(47989280) }, { 'ò', StringResources.GetString(47989280) }, { 'û', StringResources.GetString(47989288) }, { 'ú', StringResources.GetString(47989288) }, { 'ù', StringResources.GetString(47989288) }, { 'Â', StringResources.GetString(47989296) }, { 'Á', StringResources.GetString(47989296) }, { 'À', StringResources.GetString(47989296) }, { 'Ê', StringResources.GetString(47989304) }, { 'É', StringResources.GetString(47989304) }, { 'È', StringResources.GetString(47989304) }, { 'Î', StringResources.GetString(47989248) }, { 'Í', StringResources.GetString(47989248) }, { 'Ì', StringResources.GetString(47989248) }, { 'Ô', StringResources.GetString(47989256) }, { 'Ó', StringResources.GetString(47989256) }, { 'Ò', StringResources.GetString(47989256) }, { 'Û', StringResources.GetString(47989264) }, { 'Ú', StringResources.GetString(47989264) }, { 'Ù', StringResources.GetString(47989264) }
	};
	public static readonly string defaultSheetTag = StringResources.GetString(47989272);
	/// <summary>
	/// Set to the filtered sheet prefix length in ApplyProject; no method in this class reads it.
	/// </summary>
	private int m_PrefixLength;
	private string m_Title;
	private string m_InfoText;
	private Settings m_Settings;
	private EldalorDocProject m_EldalorDocProject;
	/// <summary>
	/// Source of the feature flags (GenerateFavSheet, PreProcessQuickLinkLists, UseFavToggleBack,
	/// ForceQLs_*, and so on); it is separate from m_Settings, which only supplies SheetPrefix
	/// here. It must be set before ApplyProject is called.
	/// </summary>
	private SheetGenerator m_OptionsSource;
	private NameIndex m_ContentSource;
	private SymConSchemaPool m_SymConSchemaPool;
	private ConverterResult m_ConverterResult;
	/// <summary>
	/// Within this class the counters are only reset in the constructor; callers read and change
	/// them through the accessors.
	/// </summary>
	private int m_PageCounter;
	private int m_LevelCounter;
	private int m_RoomCounter;
	private int m_ControlGroupCounter;
	private int m_ControlCounter;
	private int m_ButtonCounter;
	private int m_FavouriteCounter;
	/// <summary>
	/// Footers per sheet kind. GetFooterOne/SetFooterOne use m_FooterFav, Two uses m_FooterAuto,
	/// Three uses m_RootFooter and Four uses m_FooterFunc.
	/// </summary>
	private EldalorDocFooter m_FooterFav;
	private EldalorDocFooter m_FooterAuto;
	private EldalorDocFooter m_RootFooter;
	private EldalorDocFooter m_FooterFunc;
	/// <summary>
	/// Both maps are keyed by the project element objects themselves. Add is used for tree
	/// elements, so registering the same object twice throws, while quick links are written with
	/// the indexer and may be overwritten.
	/// </summary>
	private IDictionary<object, string> m_LabelDict = new Dictionary<object, string>();
	private IDictionary<object, string> m_SheetNameDict = new Dictionary<object, string>();
	/// <summary>
	/// Filled only for control groups in TransformSites, so GetGroupKey fails for any other
	/// element.
	/// </summary>
	private IDictionary<object, string> m_GroupKeyDict = new Dictionary<object, string>();
	/// <summary>
	/// Maps a function type to its sheet name. Quick links that point at a function reuse the
	/// entry, so they open the same sheet as the function itself.
	/// </summary>
	private IDictionary<string, string> m_FunctionsDict = new Dictionary<string, string>();
	/// <summary>
	/// Forced favourite and function links collected by PreprocessQuicklinks; TransformQuickLinks
	/// later gives them the favourites or function-overview sheet name.
	/// </summary>
	private List<EldalorDocQuickLink> m_ForcedFavouriteLinks = new List<EldalorDocQuickLink>();
	private List<EldalorDocQuickLink> m_ForcedFunctionLinks = new List<EldalorDocQuickLink>();
	/// <summary>
	/// The four footers start as separate empty instances. ProcessQuickLinkFooters appends to them,
	/// and the non-preprocessing path replaces them with the project footer.
	/// </summary>
	public SheetDocumentBuilder(Settings settings)
	{
		this.SetSettings(settings);
		// set stats to default
		this.SetConverterResult(new ConverterResult());
		this.m_PrefixLength = 0;
		// init counters
		this.SetPageCounter(0);
		this.SetLevelCounter(0);
		this.SetRoomCounter(0);
		this.SetControlGroupCounter(0);
		this.SetControlCounter(0);
		this.SetButtonCounter(0);
		this.SetFavouriteCounter(0);
		// init footers
		this.SetFooterOne(new EldalorDocFooter(string.Empty, null));
		this.SetFooterTwo(new EldalorDocFooter(string.Empty, null));
		this.SetFooterFour(new EldalorDocFooter(string.Empty, null));
		this.SetFooterThree(new EldalorDocFooter(string.Empty, null));
	}
	public string GetEscapedTitle()
	{
		return this.m_Title;
	}
	/// <summary>
	/// The stored value is already XML-escaped, so GetEscapedTitle returns it unchanged and callers
	/// must not escape it again.
	/// </summary>
	public void SetEscapedTitle(string value)
	{
		this.m_Title = SecurityElement.Escape(value);
	}
	public string GetInfoText()
	{
		return this.m_InfoText;
	}
	public void SetInfoText(string value)
	{
		this.m_InfoText = value;
	}
	public Settings GetSettings()
	{
		return this.m_Settings;
	}
	public void SetSettings(Settings value)
	{
		this.m_Settings = value;
	}
	public EldalorDocProject GetProject()
	{
		return this.m_EldalorDocProject;
	}
	public void SetProject(EldalorDocProject value)
	{
		this.m_EldalorDocProject = value;
	}
	public SheetGenerator GetOptionsSource()
	{
		return this.m_OptionsSource;
	}
	public void SetOptionsSource(SheetGenerator value)
	{
		this.m_OptionsSource = value;
	}
	public NameIndex GetContentSource()
	{
		return this.m_ContentSource;
	}
	public void SetContentSource(NameIndex value)
	{
		this.m_ContentSource = value;
	}
	public SymConSchemaPool GetSchemaPool()
	{
		return this.m_SymConSchemaPool;
	}
	internal void SetSchemaPool(SymConSchemaPool value)
	{
		this.m_SymConSchemaPool = value;
	}
	public ConverterResult GetConverterResult()
	{
		return this.m_ConverterResult;
	}
	private void SetConverterResult(ConverterResult value)
	{
		this.m_ConverterResult = value;
	}
	public int GetPageCounter()
	{
		return this.m_PageCounter;
	}
	public void SetPageCounter(int value)
	{
		this.m_PageCounter = value;
	}
	public int GetLevelCounter()
	{
		return this.m_LevelCounter;
	}
	public void SetLevelCounter(int value)
	{
		this.m_LevelCounter = value;
	}
	public int GetRoomCounter()
	{
		return this.m_RoomCounter;
	}
	public void SetRoomCounter(int value)
	{
		this.m_RoomCounter = value;
	}
	public int GetControlGroupCounter()
	{
		return this.m_ControlGroupCounter;
	}
	public void SetControlGroupCounter(int value)
	{
		this.m_ControlGroupCounter = value;
	}
	public int GetControlCounter()
	{
		return this.m_ControlCounter;
	}
	public void SetControlCounter(int value)
	{
		this.m_ControlCounter = value;
	}
	public int GetButtonCounter()
	{
		return this.m_ButtonCounter;
	}
	public void SetButtonCounter(int value)
	{
		this.m_ButtonCounter = value;
	}
	public int GetFavouriteCounter()
	{
		return this.m_FavouriteCounter;
	}
	public void SetFavouriteCounter(int value)
	{
		this.m_FavouriteCounter = value;
	}
	public EldalorDocFooter GetFooterOne()
	{
		return this.m_FooterFav;
	}
	public void SetFooterOne(EldalorDocFooter value)
	{
		this.m_FooterFav = value;
	}
	public EldalorDocFooter GetFooterTwo()
	{
		return this.m_FooterAuto;
	}
	public void SetFooterTwo(EldalorDocFooter value)
	{
		this.m_FooterAuto = value;
	}
	public EldalorDocFooter GetFooterThree()
	{
		return this.m_RootFooter;
	}
	public void SetFooterThree(EldalorDocFooter value)
	{
		this.m_RootFooter = value;
	}
	public EldalorDocFooter GetFooterFour()
	{
		return this.m_FooterFunc;
	}
	public void SetFooterFour(EldalorDocFooter value)
	{
		this.m_FooterFunc = value;
	}
	/// <summary>
	/// Must run once per builder, after SetOptionsSource. A second call escapes the same texts
	/// again and fails on the first Add of an already registered element.
	/// </summary>
	public void ApplyProject(EldalorDocProject fdp)
	{
		this.SetProject(fdp);
		// The project is changed in place, so these escaped values are what later renderers read.
		this.GetProject().SheetConfiguartion.Favourites.Name = RendererBase.EscapeXml(this.GetProject().SheetConfiguartion.Favourites.Name);
		this.GetProject().Settings.PlaceholderSiteText = RendererBase.EscapeXml(this.GetProject().Settings.PlaceholderSiteText);
		// The prefix is filtered before any path or key is built, because every BuildOutputPath
		// and BuildSiteKey call prepends it.
		this.GetSettings().SheetPrefix = this.SheetPrefixCharFilter(this.GetSettings().SheetPrefix);
		this.m_PrefixLength = this.GetSettings().SheetPrefix.Length;
		// process the all site lists
		this.TransformSites();
		this.TransformFavourites();
		// TransformFunctions must run before the footer translation below, because
		// TranslateQuickLinks looks up function link targets in the m_FunctionsDict it fills.
		this.TransformFunctions();
		// Replaces whatever centre links the project had with exactly one resource-defined link,
		// before the footers are built or filtered.
		if (this.GetOptionsSource().GetSettings().ForceCenterHomeButton)
		{
			this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks.Children.Clear();
			this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks.Children.Add(new EldalorDocQuickLink(StringResources.GetString(47989490), StringResources.GetString(47989490), StringResources.GetString(47989501)));
		}
		// Without preprocessing, all four footer slots point to the single project footer object,
		// so one translation pass gives every sheet kind the same keys.
		if (this.GetOptionsSource().GetSettings().PreProcessQuickLinkLists)
		{
			this.ProcessQuickLinkFooters();
		}
		else
		{
			this.SetFooterOne(this.GetProject().SheetConfiguartion.Footer);
			this.SetFooterTwo(this.GetProject().SheetConfiguartion.Footer);
			this.SetFooterFour(this.GetProject().SheetConfiguartion.Footer);
			this.SetFooterThree(this.GetProject().SheetConfiguartion.Footer);
			// build key generation table
			this.TranslateKeyFooters(this.GetProject().SheetConfiguartion.Footer);
		}
		// Each list is numbered from zero on its own, so items in different lists can share an
		// index and differ only by name in their label.
		this.TranslateSheetKeys(this.GetProject().Charts.Children);
		this.TranslateSheetKeys(this.GetProject().TimeSwitches.Children);
		this.TranslateSheetKeys(this.GetProject().StoreScenes.Children);
		this.TranslateSheetKeys(this.GetProject().WeatherValues.Children);
		// The index restarts for every status and central site, as each site's children go through
		// a separate call.
		foreach (EldalorDocStatusSite statusSite in this.GetProject().StatusSites.Children)
		{
			this.TranslateSheetKeys(statusSite.Children);
		}
		foreach (EldalorDocCentralSite centralSite in this.GetProject().CentralSites.Children)
		{
			this.TranslateSheetKeys(centralSite.Children);
		}
		// Runs last so the header uses the project font as it is after the earlier steps.
		this.PrepareHeader();
	}
	/// <summary>
	/// Builds the footers for each sheet kind. Ignored links are removed first, so they can be
	/// neither preferred nor forced. The remaining project links are split into preferred ones and
	/// the rest (otherLeftLinks, otherRightLinks). Forced links come first, then
	/// preferred links, then the rest.
	/// </summary>
	private void ProcessQuickLinkFooters()
	{
		// Ignored types are removed from the project footer lists themselves, before preferred
		// links are picked, so an ignored link cannot reach any footer.
		this.FilterIgnoredQuicklinks(this.GetProject().SheetConfiguartion.Footer.LeftQuickLinks);
		this.FilterIgnoredQuicklinks(this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks);
		this.FilterIgnoredQuicklinks(this.GetProject().SheetConfiguartion.Footer.RightQuickLinks);
		// GrabPreferedQuicklinks returns the preferred links and appends all other quick links to
		// these lists. The same four lists then feed every MoveQLs call below, so the same link
		// objects end up in several footers.
		var otherLeftLinks = new List<EldalorDocQuickLink>();
		var leftQuicklinks = this.GrabPreferedQuicklinks(this.GetProject().SheetConfiguartion.Footer.LeftQuickLinks, otherLeftLinks);
		var otherRightLinks = new List<EldalorDocQuickLink>();
		var rightQuickLinks = this.GrabPreferedQuicklinks(this.GetProject().SheetConfiguartion.Footer.RightQuickLinks, otherRightLinks);
		// When set, each sheet kind gets its own forced links: 0 favourites, 1 functions, 2 and 3
		// the two automatic kinds. Otherwise the favourites layout is built once and shared.
		if (this.GetOptionsSource().GetSettings().UseFavToggleBack)
		{

			//
			// Fav
			//
			var leftQuicklinksF = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Left, StringResources.GetString(47989456), 0);
			// The third argument selects the sheet kind, which changes the label and symbol of
			// forced favourite and function links and whether they are collected for
			// TransformQuickLinks.
			var rightQuickLinksF = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Right, StringResources.GetString(47989467), 0);
			//
			// Func
			//
			//LAs/TAs
			var leftQuicklinksLAs = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Left, StringResources.GetString(47989456), 1);
			var rightQuickLinksTAs = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Right, StringResources.GetString(47989467), 1);
			//
			// Automatik
			//
			//MRs
			var leftQuicklinksMR = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Left, StringResources.GetString(47989456), 2);
			var rightQuickLinksMR = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Right, StringResources.GetString(47989467), 2);
			//Fbs
			var leftQuicklinksF_Fb = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Left, StringResources.GetString(47989456), 3);
			var rightQuickLinksF_Fb = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Right, StringResources.GetString(47989467), 3);
			//
			// Preferred 
			//
			//Fav
			this.MoveQLs(leftQuicklinksF, rightQuickLinksF, otherLeftLinks, otherRightLinks, leftQuicklinks, rightQuickLinks, out leftQuicklinksF, out rightQuickLinksF);
			//Func
			this.MoveQLs(leftQuicklinksLAs, rightQuickLinksTAs, otherLeftLinks, otherRightLinks, leftQuicklinks, rightQuickLinks, out leftQuicklinksLAs, out rightQuickLinksTAs);
			//Aut
			this.MoveQLs(leftQuicklinksMR, rightQuickLinksMR, otherLeftLinks, otherRightLinks, leftQuicklinks, rightQuickLinks, out leftQuicklinksMR, out rightQuickLinksMR);
			//AutFbs
			this.MoveQLs(leftQuicklinksF_Fb, rightQuickLinksF_Fb, otherLeftLinks, otherRightLinks, leftQuicklinks, rightQuickLinks, out leftQuicklinksF_Fb, out rightQuickLinksF_Fb);
			//
			// Fav
			//
			this.AddQuicklinksToFooter(this.GetFooterOne().LeftQuickLinks, leftQuicklinksF);
			this.AddQuicklinksToFooter(this.GetFooterOne().RightQuickLinks, rightQuickLinksF);
			// The centre list is assigned by reference, so all four footers and the project footer
			// share one centre list object.
			this.GetFooterOne().CenterQuickLinks.Children = this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks.Children;
			//
			// Func
			//
			this.AddQuicklinksToFooter(this.GetFooterFour().LeftQuickLinks, leftQuicklinksLAs);
			this.AddQuicklinksToFooter(this.GetFooterFour().RightQuickLinks, rightQuickLinksTAs);
			this.GetFooterFour().CenterQuickLinks.Children = this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks.Children;
			//
			// Auto
			//
			this.AddQuicklinksToFooter(this.GetFooterTwo().LeftQuickLinks, leftQuicklinksMR);
			this.AddQuicklinksToFooter(this.GetFooterTwo().RightQuickLinks, rightQuickLinksMR);
			this.GetFooterTwo().CenterQuickLinks.Children = this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks.Children;
			//
			// AutoFbs
			//
			this.AddQuicklinksToFooter(this.GetFooterThree().LeftQuickLinks, leftQuicklinksF_Fb);
			this.AddQuicklinksToFooter(this.GetFooterThree().RightQuickLinks, rightQuickLinksF_Fb);
			this.GetFooterThree().CenterQuickLinks.Children = this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks.Children;
			//
			// Transform footer spec to usable keys for FE
			//
			this.TranslateKeyFooters(this.GetFooterOne());
			this.TranslateKeyFooters(this.GetFooterTwo());
			this.TranslateKeyFooters(this.GetFooterThree());
			this.TranslateKeyFooters(this.GetFooterFour());
		}
		else
		{
			// One layout serves all sheet kinds: forced favourite links first, then preferred
			// links, then the rest.
			var leftQuicklinksF = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Left, StringResources.GetString(47989456), 0);
			var rightQuickLinksF = this.PreprocessQuicklinks(this.GetOptionsSource().GetSettings().ForceQLs_Right, StringResources.GetString(47989467), 0);
			this.MoveQLs(leftQuicklinksF, rightQuickLinksF, otherLeftLinks, otherRightLinks, leftQuicklinks, rightQuickLinks, out leftQuicklinksF, out rightQuickLinksF);
			this.AddQuicklinksToFooter(this.GetFooterOne().LeftQuickLinks, leftQuicklinksF);
			this.AddQuicklinksToFooter(this.GetFooterOne().RightQuickLinks, rightQuickLinksF);
			this.GetFooterOne().CenterQuickLinks.Children = this.GetProject().SheetConfiguartion.Footer.CenterQuickLinks.Children;
			// Slots two to four now reference footer one itself, so a single TranslateKeyFooters
			// call labels all of them.
			this.SetFooterTwo(this.GetFooterOne());
			this.SetFooterFour(this.GetFooterOne());
			this.SetFooterThree(this.GetFooterOne());
			this.TranslateKeyFooters(this.GetFooterOne());
		}
		// Runs after PreprocessQuicklinks has filled the forced-link lists in either branch.
		this.TransformQuickLinks();
	}
	/// <summary>
	/// Forced links get exactly the path that TransformFavourites and TransformFunctions built for
	/// the favourites and function-overview sheets, so they open those sheets.
	/// </summary>
	private void TransformQuickLinks()
	{
		foreach (EldalorDocQuickLink favouriteLink in this.m_ForcedFavouriteLinks)
		{
			this.m_SheetNameDict[favouriteLink] = this.BuildOutputPath(SheetDocumentBuilder.FAV_PREFIX, this.GetOptionsSource().RenderText(StringResources.GetString(47989415)), 0);
		}
		foreach (EldalorDocQuickLink functionLink in this.m_ForcedFunctionLinks)
		{
			this.m_SheetNameDict[functionLink] = this.BuildOutputPath(SheetDocumentBuilder.FUNC_PREFIX, StringResources.GetString(47989379), 0);
		}
	}
	/// <summary>
	/// Appends into the forced lists that are passed in, so those lists change. With
	/// UseOnlyLeftList both outputs refer to one combined list and the other forced list is
	/// dropped. Otherwise each side becomes forced + preferred + other: a forced left [A],
	/// preferred left [B] and other left [C] give [A, B, C].
	/// </summary>
	private void MoveQLs(List<EldalorDocQuickLink> leftQuicklinksF, List<EldalorDocQuickLink> rightQuickLinksF, List<EldalorDocQuickLink> otherLeftLinks, List<EldalorDocQuickLink> otherRightLinks, List<EldalorDocQuickLink> leftQuicklinks, List<EldalorDocQuickLink> rightQuickLinks, out List<EldalorDocQuickLink> leftQuicklinksF_out, out List<EldalorDocQuickLink> rightQuickLinksF_out)
	{
		leftQuicklinksF_out = leftQuicklinksF;
		rightQuickLinksF_out = rightQuickLinksF;
		if (this.GetOptionsSource().GetSettings().UseOnlyLeftList)
		{
			var allQuicklinks = leftQuicklinksF;
			// With no left slots, the right forced links lead the combined list and the right
			// remainder comes before the left remainder.
			if (this.GetOptionsSource().GetSettings().MaxQuicklinkSlotsLeft == 0)
			{
				allQuicklinks = rightQuickLinksF;
			}
			//Add preferred ones of both lists
			allQuicklinks.AddRange(leftQuicklinks);
			allQuicklinks.AddRange(rightQuickLinks);
			//Add rest
			if (this.GetOptionsSource().GetSettings().MaxQuicklinkSlotsLeft == 0)
			{
				allQuicklinks.AddRange(otherRightLinks);
				allQuicklinks.AddRange(otherLeftLinks);
			}
			else
			{
				allQuicklinks.AddRange(otherLeftLinks);
				allQuicklinks.AddRange(otherRightLinks);
			}
			leftQuicklinksF_out = allQuicklinks;
			rightQuickLinksF_out = allQuicklinks;
		}
		else
		{
			leftQuicklinksF.AddRange(leftQuicklinks);
			leftQuicklinksF.AddRange(otherLeftLinks);
			rightQuickLinksF.AddRange(rightQuickLinks);
			rightQuickLinksF.AddRange(otherRightLinks);
		}
	}
	/// <summary>
	/// Turns "type" or "type:argument" strings into quick links aimed at dest. Entries that need a
	/// missing argument, and favourite or function entries whose target list is empty, produce no
	/// link. The favourite and function lists are also filled here as a side effect.
	/// </summary>
	private List<EldalorDocQuickLink> PreprocessQuicklinks(List<string> forceQLs, string dest, int sheet)
	{
		var forcedQuickLinks = new List<EldalorDocQuickLink>();
		foreach (string quicklinkType in forceQLs)
		{
			// The first token is the link type; for function links the second token names the
			// function.
			var splitQuickLinkType = quicklinkType.Split(':');
			if (splitQuickLinkType.Length > 0)
			{
				EldalorDocQuickLink forcedQuickLink = null;
				var type = splitQuickLinkType[0];
				if (type == StringResources.GetString(47989575))
				{
					if (splitQuickLinkType.Length > 1)
					{
						// A function link without an argument after ':' stays null and is not
						// added.
						forcedQuickLink = new EldalorDocQuickLink(type, type, splitQuickLinkType[1], dest);
					}
				}
				else if (type == StringResources.GetString(47989398))
				{
					// Favourite links are only forced when the project has at least one favourite.
					if (!this.CheckIfFavAvail())
					{
						continue;
					}
					var label = StringResources.GetString(47990122);
					var symbol = string.Empty;
					// Sheet kinds 0 and 3 change the label and set a rendered symbol, kind 2 keeps
					// the default label with a symbol, and kind 1 sets the symbol to null.
					switch (sheet)
					{
						case 0:
							symbol = this.GetOptionsSource().RenderText(StringResources.GetString(47990133));
							label = StringResources.GetString(47989627);
							break;
						case 1:
							symbol = null;
							break;
						case 2:
							symbol = this.GetOptionsSource().RenderText(StringResources.GetString(47990133));
							break;
						case 3:
							symbol = this.GetOptionsSource().RenderText(StringResources.GetString(47990133));
							label = StringResources.GetString(47989627);
							break;
						default:
							break;
					}
					forcedQuickLink = new EldalorDocQuickLink(label, label, dest);
					forcedQuickLink.Symbol = symbol;
					// Only forced links on the favourites layout (kinds 0 and 3) are sent to the
					// favourites sheet, and only when that sheet is generated.
					if ((sheet == 0 || sheet == 3) && this.CheckIfFavAvail() && this.GetOptionsSource().GetSettings().GenerateFavSheet)
					{
						this.m_ForcedFavouriteLinks.Add(forcedQuickLink);
					}
				}
				else if (type == StringResources.GetString(47990095))
				{
					// Same pattern for function links: kinds 0 to 2 change the label and use one
					// symbol, kind 3 keeps the default label with another symbol.
					if (!this.CheckIfFunctionsAvail())
					{
						continue;
					}
					var label = StringResources.GetString(47990122);
					var symbol = string.Empty;
					switch (sheet)
					{
						case 0:
							symbol = this.GetOptionsSource().RenderText(StringResources.GetString(47990052));
							label = StringResources.GetString(47989627);
							break;
						case 1:
							symbol = this.GetOptionsSource().RenderText(StringResources.GetString(47990052));
							label = StringResources.GetString(47989627);
							break;
						case 2:
							symbol = this.GetOptionsSource().RenderText(StringResources.GetString(47990052));
							label = StringResources.GetString(47989627);
							break;
						case 3:
							symbol = this.GetOptionsSource().RenderText(StringResources.GetString(47990076));
							break;
						default:
							break;
					}
					forcedQuickLink = new EldalorDocQuickLink(label, label, dest);
					forcedQuickLink.Symbol = symbol;
					// Kinds 0 to 2 are linked to the function-overview sheet, and only when that
					// sheet is generated.
					if ((sheet == 0 || sheet == 1 || sheet == 2) && this.CheckIfFunctionsAvail() && this.GetOptionsSource().GetSettings().GenerateFuncOverviewSheet)
					{
						this.m_ForcedFunctionLinks.Add(forcedQuickLink);
					}
				}
				else
				{
					// Any other type becomes a plain link whose names are the type string itself.
					forcedQuickLink = new EldalorDocQuickLink(type, type, dest);
				}
				if (forcedQuickLink != null)
				{
					forcedQuickLinks.Add(forcedQuickLink);
				}
			}
		}
		return forcedQuickLinks;
	}
	/// <summary>
	/// True only when the favourites container exists and has at least one child;
	/// CheckIfFunctionsAvail applies the same rule to functions.
	/// </summary>
	bool CheckIfFavAvail()
	{
		return this.GetProject().SheetConfiguartion.Favourites != null && this.GetProject().SheetConfiguartion.Favourites.Children.Count > 0;
	}
	bool CheckIfFunctionsAvail()
	{
		return this.GetProject().SheetConfiguartion.Functions != null && this.GetProject().SheetConfiguartion.Functions.Children.Count > 0;
	}
	/// <summary>
	/// Removes every quick link whose Type is in IgnoreQLs; other kinds of children stay.
	/// </summary>
	private void FilterIgnoredQuicklinks(EldalorDocQuickLinks quicklinks)
	{
		var removeExceeding = new List<EldalorDocQuickLink>();
		// Matches are collected first and removed afterwards, because changing a standard
		// collection while a foreach runs over it throws.
		foreach (var documentQuickLink in quicklinks.Children)
		{
			var qllink = documentQuickLink as EldalorDocQuickLink;
			if (qllink == null)
			{
				continue;
			}
			if (this.GetOptionsSource().GetSettings().IgnoreQLs.Contains(qllink.Type))
			{
				removeExceeding.Add(qllink);
			}
		}
		foreach (var removeQuicklink in removeExceeding)
		{
			quicklinks.Children.Remove(removeQuicklink);
		}
	}
	/// <summary>
	/// Splits the quick links of one footer side in their original order: preferred ones are
	/// returned, the rest are appended to pickedQuicklinks. Children that are not quick links go to
	/// neither list.
	/// </summary>
	private List<EldalorDocQuickLink> GrabPreferedQuicklinks(EldalorDocQuickLinks quicklinks, List<EldalorDocQuickLink> pickedQuicklinks)
	{
		var orderedQuickLinks = new List<EldalorDocQuickLink>();
		foreach (var documentQuickLink in quicklinks.Children)
		{
			var qllink = documentQuickLink as EldalorDocQuickLink;
			if (qllink == null)
			{
				continue;
			}
			var quickLinkFilter = qllink.Type;
			// Function links are matched by a resource prefix plus the function name, so PreferQLs
			// can prefer one function rather than all function links.
			if (quickLinkFilter == StringResources.GetString(47989575))
			{
				quickLinkFilter = StringResources.GetString(47990036) + qllink.Function;
			}
			if (this.GetOptionsSource().GetSettings().PreferQLs.Contains(quickLinkFilter))
			{
				orderedQuickLinks.Add(qllink);
			}
			else
			{
				pickedQuicklinks.Add(qllink);
			}
		}
		return orderedQuickLinks;
	}
	/// <summary>
	/// Appends in list order to the existing children, so links already on that side stay in front.
	/// </summary>
	private void AddQuicklinksToFooter(EldalorDocQuickLinks footerSide, List<EldalorDocQuickLink> quicklinksToAdd)
	{
		//Add to new footer
		foreach (var qllink in quicklinksToAdd)
		{
			footerSide.Children.Add(qllink);
		}
	}
	/// <summary>
	/// Labels and sheet names take 1-based positions, with 0 for the levels below the element. For
	/// example, the second level of the first building gets BuildOutputPath(1, 2, 0, 0, name),
	/// which gives prefix + "1200" + separator + name. Each child must be of the expected element
	/// type, as the casts are not checked.
	/// </summary>
	private void TransformSites()
	{
		// iterate over all sites and build sitekeys
		int iteratorBuilding = 0;
		int iteratorLevel = 0;
		int iteratorRoom = 0;
		int iteratorCg = 0;
		int iteratorCtrl = 0;
		string sheetName = string.Empty;
		string label = string.Empty;

		// Each LogWarn call here records a warning only when the count passed is zero, naming the
		// element by its path joined with SEPERATOR.
		this.LogWarn(ConverterError.WARNING_PROJECT_HAS_NO_BUILDINGS_ARG0_NAME, this.GetProject().Children.Count, this.GetProject().Info.Name);
		for (iteratorBuilding = 0; iteratorBuilding < this.GetProject().Children.Count; iteratorBuilding++)
		{
			var building = this.GetProject().Children[iteratorBuilding] as EldalorDocBuilding;
			this.PreProcessEldalorDocAttributes(building);
			sheetName = this.BuildOutputPath(iteratorBuilding + 1, 0, 0, 0, building.Name);
			// The label is ZIP_PREFIX plus a key already cut to 30 characters, so labels can be
			// longer than 30 by the length of ZIP_PREFIX.
			label = SheetDocumentBuilder.ZIP_PREFIX + this.BuildSiteKey(iteratorBuilding + 1, 0, 0, 0, building.Name);
			this.m_SheetNameDict.Add(building, sheetName);
			this.m_LabelDict.Add(building, label);
			this.LogWarn(ConverterError.WARNING_BUILDING_HAS_NO_LEVELS_ARG0_NAME, building.Children.Count, building.Name);
			for (iteratorLevel = 0; iteratorLevel < building.Children.Count; iteratorLevel++)
			{
				var level = building.Children[iteratorLevel] as EldalorDocLevel;
				this.PreProcessEldalorDocAttributes(level);
				sheetName = this.BuildOutputPath(iteratorBuilding + 1, iteratorLevel + 1, 0, 0, level.Name);
				label = SheetDocumentBuilder.ZIP_PREFIX + this.BuildSiteKey(iteratorBuilding + 1, iteratorLevel + 1, 0, 0, level.Name);
				this.m_SheetNameDict.Add(level, sheetName);
				this.m_LabelDict.Add(level, label);
				this.LogWarn(ConverterError.WARNING_LEVEL_HAS_NO_ROOMS_ARG0_NAME, level.Children.Count, building.Name + SheetDocumentBuilder.SEPERATOR + level.Name);
				for (iteratorRoom = 0; iteratorRoom < level.Children.Count; iteratorRoom++)
				{
					var room = level.Children[iteratorRoom] as EldalorDocRoom;
					this.PreProcessEldalorDocAttributes(room);
					sheetName = this.BuildOutputPath(iteratorBuilding + 1, iteratorLevel + 1, iteratorRoom + 1, 0, room.Name);
					label = SheetDocumentBuilder.ZIP_PREFIX + this.BuildSiteKey(iteratorBuilding + 1, iteratorLevel + 1, iteratorRoom + 1, 0, room.Name);
					this.m_SheetNameDict.Add(room, sheetName);
					this.m_LabelDict.Add(room, label);
					this.LogWarn(ConverterError.WARNING_ROOM_HAS_NO_FUNCTIONS_ARG0_NAME, room.Children.Count, building.Name + SheetDocumentBuilder.SEPERATOR + level.Name + SheetDocumentBuilder.SEPERATOR + room.Name);
					for (iteratorCg = 0; iteratorCg < room.Children.Count; iteratorCg++)
					{
						var cg = room.Children[iteratorCg] as EldalorDocControlGroup;
						this.PreProcessEldalorDocAttributes(cg);
						// Control-group and control labels restart for each room and use only the
						// group and control positions. For example, the third control of the
						// second group gets ZIP_PREFIX + "23" + separator + name, and the group
						// itself gets "20".
						this.m_LabelDict.Add(cg, this.BuildControlKey(iteratorCg + 1, 0, cg.Name));
						this.m_GroupKeyDict.Add(cg, this.BuildFunctionsKey(iteratorCg + 1, cg.Name));
						sheetName = this.BuildOutputPath(iteratorBuilding + 1, iteratorLevel + 1, iteratorRoom + 1, iteratorCg + 1, cg.Name);
						this.m_SheetNameDict.Add(cg, sheetName);
						this.LogWarn(ConverterError.WARNING_FUNCTION_HAS_NO_CONTROLS_ARG0_NAME, cg.Children.Count, building.Name + SheetDocumentBuilder.SEPERATOR + level.Name + SheetDocumentBuilder.SEPERATOR + room.Name + SheetDocumentBuilder.SEPERATOR + cg.Name);
						for (iteratorCtrl = 0; iteratorCtrl < cg.Children.Count; iteratorCtrl++)
						{
							EldalorDocControl ctrl = cg.Children[iteratorCtrl] as EldalorDocControl;
							this.PreProcessEldalorDocAttributes(ctrl);
							// Controls get a label but no sheet name, so GetSheetName fails for
							// them.
							this.m_LabelDict.Add(ctrl, this.BuildControlKey(iteratorCg + 1, iteratorCtrl + 1, ctrl.Name));
							LogWarn(ConverterError.WARNING_CONTROL_HAS_NO_SYM_CON_ARG0_NAME, ctrl.Connections.Children.Count, building.Name + SheetDocumentBuilder.SEPERATOR + level.Name + SheetDocumentBuilder.SEPERATOR + room.Name + SheetDocumentBuilder.SEPERATOR + cg.Name + SheetDocumentBuilder.SEPERATOR + ctrl.Name);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Requires the favourites container to be non-null, unlike CheckIfFavAvail. Favourite labels
	/// use 0-based positions, and every child must be a control.
	/// </summary>
	private void TransformFavourites()
	{
		int iteratorCtrl = 0;
		EldalorDocFavourites favs = this.GetProject().SheetConfiguartion.Favourites;
		if (this.GetOptionsSource().GetSettings().GenerateFavSheet)
		{
			this.m_SheetNameDict.Add(favs, this.BuildOutputPath(SheetDocumentBuilder.FAV_PREFIX, this.GetOptionsSource().RenderText(StringResources.GetString(47989415)), 0));
		}
		for (iteratorCtrl = 0; iteratorCtrl < favs.Children.Count; iteratorCtrl++)
		{
			EldalorDocControl ctrl = favs.Children[iteratorCtrl] as EldalorDocControl;
			// Favourite controls are forced to have slider activation switched off.
			ctrl.RequestSliderActivation = false;
			this.PreProcessEldalorDocAttributes(ctrl);
			this.m_LabelDict.Add(ctrl, this.BuildGenericKey(SheetDocumentBuilder.FAV_PREFIX, ctrl.Name, iteratorCtrl));
		}
	}
	/// <summary>
	/// Requires the functions container to be non-null. Children that are not functions are
	/// skipped, but their position still counts, so labels keep the list position.
	/// </summary>
	private void TransformFunctions()
	{
		int iteratorFunc = 0;
		EldalorDocFunctions funcs = this.GetProject().SheetConfiguartion.Functions;
		if (this.GetOptionsSource().GetSettings().GenerateFuncOverviewSheet)
		{
			this.m_SheetNameDict.Add(funcs, this.BuildOutputPath(SheetDocumentBuilder.FUNC_PREFIX, StringResources.GetString(47989379), 0));
		}
		for (iteratorFunc = 0; iteratorFunc < funcs.Children.Count; iteratorFunc++)
		{
			var func = funcs.Children[iteratorFunc] as EldalorDocFunction;
			if (func == null)
			{
				continue;
			}
			this.PreProcessEldalorDocAttributes(func);
			this.m_LabelDict.Add(func, this.BuildGenericKey(SheetDocumentBuilder.FUNC_PREFIX, func.Name, iteratorFunc));
			string sheetName = this.BuildOutputPath(SheetDocumentBuilder.FUNC_LINK_PREFIX, func.Name, iteratorFunc);
			this.m_SheetNameDict.Add(func, sheetName);
			// Written with the indexer, so a later function of the same Type replaces the sheet
			// name stored for that type.
			this.m_FunctionsDict[func.Type] = sheetName;
		}
	}
	/// <summary>
	/// Labels each item by its 0-based position within this list.
	/// </summary>
	private void TranslateSheetKeys(List<EldalorDocBase> items)
	{
		int iteratorSheet;
		for (iteratorSheet = 0; iteratorSheet < items.Count; iteratorSheet++)
		{
			var sheet = items[iteratorSheet];
			this.PreProcessEldalorDocAttributes(sheet);
			this.m_LabelDict.Add(sheet, this.BuildGenericKey(SheetDocumentBuilder.ZIP_PREFIX, sheet.Name, iteratorSheet));
		}
	}
	
	/// <summary>
	/// The index continues across the three sides, so the keys do not collide. For example, with 2
	/// left, 1 centre and 3 right links, the indices are 0–1, 2 and 3–5.
	/// </summary>
	private void TranslateKeyFooters(EldalorDocFooter footer)
	{
		var leftLinks = footer.LeftQuickLinks;
		var centerLinks = footer.CenterQuickLinks;
		var rightLinks = footer.RightQuickLinks;
		int linkIndex = 0;
		// The left list is read first, then centre, then right.
		linkIndex = this.TranslateQuickLinks(leftLinks, linkIndex);
		linkIndex = this.TranslateQuickLinks(centerLinks, linkIndex);
		linkIndex = this.TranslateQuickLinks(rightLinks, linkIndex);
	}
	/// <summary>
	/// Uses Add, so it throws if the link already has a label, for example one given by
	/// TranslateQuickLinks.
	/// </summary>
	public void AssignQuickLinkName(EldalorDocQuickLink root, int iterator)
	{
		this.m_LabelDict.Add(root, this.BuildGenericKey(SheetDocumentBuilder.QL_PREFIX, root.Name, iterator));
	}
	/// <summary>
	/// Gives every quick link a label from the shared running index and returns the next free
	/// index. Non-link children neither get a label nor use up an index.
	/// </summary>
	private int TranslateQuickLinks(EldalorDocQuickLinks quickLinks, int linkIndex)
	{
		EldalorDocQuickLink ql;
		for (int index = 0; index < quickLinks.Children.Count; index++)
		{
			ql = quickLinks.Children[index] as EldalorDocQuickLink;
			if (ql == null)
			{
				continue;
			}
			var name = ql.Name;
			//Dummy, cause a headerless footer element must have a key too
			if (string.IsNullOrEmpty(name))
			{
				name = ql.Type;
			}
			// The indexer is used because the same link object can be translated in several
			// footers; the last pass wins.
			this.m_LabelDict[ql] = this.BuildGenericKey(SheetDocumentBuilder.QL_PREFIX, name, linkIndex);
			//keys for home buttons and function links
			string sheetName;
			if (ql.Type == StringResources.GetString(47989627))
			{
				// Links of the home type get a HOME_PREFIX sheet name built from their name and
				// index.
				this.m_SheetNameDict[ql] = this.BuildOutputPath(SheetDocumentBuilder.HOME_PREFIX, ql.Name, linkIndex);
			}
			else if (ql.Type == StringResources.GetString(47989575))
			{
				// Renames the link after its function first, so the label set above still uses the
				// old name while the new sheet name uses the function's name.
				this.TakeFunctionName(ql);
				sheetName = string.Empty;
				// Reuses the function's own sheet if TransformFunctions or an earlier link
				// registered one. Otherwise a new path is built with an index taken from the
				// current entry count and stored, so later links to the same function share it.
				if (!this.m_FunctionsDict.TryGetValue(ql.Function, out sheetName))
				{
					sheetName = this.BuildOutputPath(SheetDocumentBuilder.FUNC_LINK_PREFIX, ql.Name, this.m_FunctionsDict.Count - 1);
					this.m_FunctionsDict[ql.Function] = sheetName;
				}
				this.m_SheetNameDict[ql] = sheetName;
			}
			linkIndex++;
		}
		return linkIndex;
	}
	/// <summary>
	/// Leaves the name unchanged when no function matches. Requires a non-null functions container.
	/// </summary>
	private void TakeFunctionName(EldalorDocQuickLink quickLink)
	{
		// Every child is expected to be a EldalorDocFunction. When several match, the last one's name
		// wins.
		foreach (EldalorDocBase item in this.GetProject().SheetConfiguartion.Functions.Children)
		{
			var function = item as EldalorDocFunction;
			if (function != null && function.Type == quickLink.Function)
			{
				quickLink.Name = function.Name;
			}
		}
	}
	/// <summary>
	/// Escapes the back-button label in place and sets the header to the project font with fixed
	/// sizes: 19 for the body text and 21 for the headline.
	/// </summary>
	private void PrepareHeader()
	{
		this.GetProject().SheetConfiguartion.Header.BackButtonLabel = RendererBase.EscapeXml(this.GetProject().SheetConfiguartion.Header.BackButtonLabel);
		this.GetProject().SheetConfiguartion.Header.Font = this.GetProject().Settings.Font;
		this.GetProject().SheetConfiguartion.Header.FontSize = 19;
		this.GetProject().SheetConfiguartion.Header.HeadLineFontSize = 21;
	}
	/// <summary>
	/// Applied to every element that is labelled. It fills in the project font only where none is
	/// set, but always overwrites the label size with 19 and, for controls, the value size with 16.
	/// </summary>
	private void PreProcessEldalorDocAttributes(EldalorDocBase item)
	{
		var hasFont = item as IHasFont;
		if (hasFont != null)
		{
			if (string.IsNullOrEmpty(hasFont.Font))
			{
				hasFont.Font = this.GetProject().Settings.Font;
			}
			hasFont.LabelFontSize = 19;
		}
		var ctrl = item as EldalorDocControl;
		if (ctrl != null)
		{
			ctrl.ValueFontSize = 16;
		}
	}
	/// <summary>
	/// Adds a ConverterError with the name as its only argument when the checked count is zero;
	/// non-zero counts add nothing.
	/// </summary>
	private void LogWarn(int error, int count, string name)
	{
		if (count == 0)
		{
			this.GetConverterResult().Errors.Add(new ConverterError(error, new string[] { name }));
		}
	}
	/// <summary>
	/// Result: sheet prefix + the four positions + separator + name without forbidden characters,
	/// cut to 30 characters and then trimmed. A long name loses its tail, and a cut that ends on a
	/// space gives a shorter result.
	/// </summary>
	private string BuildOutputPath(int buil, int lvl, int room, int cg, string name)
	{
		string path = string.Concat(new object[] { this.GetSettings().SheetPrefix, buil, lvl, room, cg, StringResources.GetString(47990244), this.FilterForbiddenChars(name) });
		path = path.Substring(0, Math.Min(path.Length, 30)).Trim();
		return path;
	}
	/// <summary>
	/// Same layout, with a text prefix and a single index in place of the four positions.
	/// </summary>
	private string BuildOutputPath(string prefix, string name, int index)
	{
		string path = string.Concat(new object[] { this.GetSettings().SheetPrefix, prefix, index, StringResources.GetString(47990244), this.FilterForbiddenChars(name) });
		path = path.Substring(0, Math.Min(path.Length, 30)).Trim();
		return path;
	}
	/// <summary>
	/// Removes only the listed characters, so umlauts and other characters not on the list stay in
	/// sheet names.
	/// </summary>
	private string FilterForbiddenChars(string name)
	{
		string result = string.Empty;
		for (int i = 0; i < name.Length; i++)
		{
			if (SheetDocumentBuilder.FORBIDDEN_CHARS.IndexOf(name[i]) < 0)
			{
				result += name[i];
			}
		}
		return result;
	}
	/// <summary>
	/// Like BuildOutputPath, but the name goes through the allow-list filter and the result is not
	/// trimmed.
	/// </summary>
	private string BuildSiteKey(int buil, int lvl, int room, int cg, string name)
	{
		string key = string.Concat(new object[] { this.GetSettings().SheetPrefix, buil, lvl, room, cg, StringResources.GetString(47990244), this.SheetPrefixCharFilter(name) });
		key = key.Substring(0, Math.Min(key.Length, 30));
		return key;
	}
	/// <summary>
	/// Keys start with ZIP_PREFIX and not the sheet prefix, and are cut to 30 characters.
	/// </summary>
	private string BuildControlKey(int cg, int ctrl, string name)
	{
		name = this.SheetPrefixCharFilter(name);
		string key = string.Concat(new object[] { SheetDocumentBuilder.ZIP_PREFIX, cg, ctrl, StringResources.GetString(47990244), name });
		key = key.Substring(0, Math.Min(key.Length, 30));
		return key;
	}
	/// <summary>
	/// Example: prefix QL_PREFIX and index 12 give QL_PREFIX + "12" + separator + filtered name,
	/// cut to 30 characters.
	/// </summary>
	private string BuildGenericKey(string prefix, string name, int index)
	{
		name = this.SheetPrefixCharFilter(name);
		string key = string.Concat(new object[] { prefix, index, StringResources.GetString(47990244), name });
		key = key.Substring(0, Math.Min(key.Length, 30));
		return key;
	}
	/// <summary>
	/// Keeps characters on the allow-list, replaces those found in m_UtfUmlautMap with their mapped
	/// text, and drops all others. A name made only of unlisted characters becomes empty, and a
	/// null name throws.
	/// </summary>
	private string SheetPrefixCharFilter(string name)
	{
		string result = string.Empty;
		for (int i = 0; i < name.Length; i++)
		{
			string replacement = string.Empty;
			if (SheetDocumentBuilder.ALLOWED_CHARS.IndexOf(name[i]) >= 0)
			{
				result += name[i];
			}
			else if (m_UtfUmlautMap.TryGetValue(name[i], out replacement))
			{
				result += replacement;
			}
		}
		return result;
	}
	/// <summary>
	/// Keeps the control-group key format but starts with FUNC_CG_PREFIX; stored in m_GroupKeyDict.
	/// </summary>
	private string BuildFunctionsKey(int index, string name)
	{
		name = this.SheetPrefixCharFilter(name);
		string key = string.Concat(new object[] { SheetDocumentBuilder.FUNC_CG_PREFIX, index, StringResources.GetString(47990244), name });
		key = key.Substring(0, Math.Min(key.Length, 30));
		return key;
	}
	/// <summary>
	/// Throws KeyNotFoundException for elements that never got a sheet name, such as controls,
	/// favourite controls and list items labelled by TranslateSheetKeys.
	/// </summary>
	public string GetSheetName(object item)
	{
		return this.m_SheetNameDict[item];
	}
	/// <summary>
	/// Throws KeyNotFoundException for elements that were never labelled by ApplyProject,
	/// RegisterLabel or AssignQuickLinkName.
	/// </summary>
	public string GetLabel(object item)
	{
		return this.m_LabelDict[item];
	}
	/// <summary>
	/// Throws KeyNotFoundException for any element that is not a control group handled by
	/// TransformSites.
	/// </summary>
	public string GetGroupKey(object item)
	{
		return this.m_GroupKeyDict[item];
	}
	/// <summary>
	/// Labels an extra element the same way as the sheet lists, ZIP_PREFIX + index + separator +
	/// name; throws if the element already has a label.
	/// </summary>
	public void RegisterLabel(EldalorDocBase item, int index)
	{
		string label = this.BuildGenericKey(SheetDocumentBuilder.ZIP_PREFIX, item.Name, index);
		this.m_LabelDict.Add(item, label);
	}
}
