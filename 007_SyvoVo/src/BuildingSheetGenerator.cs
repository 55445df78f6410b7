using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BelviVel;
using log4net;
using StringTemplate = Antlr4.StringTemplate.Template;

/// <summary>
///     Generates the sheets for levels, either for a single level or for all levels of a building.
/// </summary>
internal sealed class BuildingSheetGenerator : SheetGeneratorBase
{
    private string headlineTemplateId = string.Empty;
    private string tilesTemplateId = string.Empty;
    private string footerTemplateId = string.Empty;

    public BuildingSheetGenerator(int pSheetIndex, SheetDocumentBuilder pContext)
        : base(pSheetIndex, pContext)
    {
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (BuildingSheetGenerator));

    /// <summary>
    ///     Generates the level sheet of a building with the rooms of all its levels.
    /// </summary>
    public override void Generate(DirectoryInfo pDir, EldalorDocContainer pParent, EldalorDocBuilding p, Boolean pPM)
    {
        // Building-level sheet. In PM mode the output id is the building's sheet name; otherwise
        // it is this generator's own sheet name.
        footer = context.GetFooterOne();
        string _mainContainerId = context.GetSheetName(p);
        string _pageIdPrefix = GetSheetName();

        if (!pPM)
        {
            _mainContainerId = GetSheetName();
        }

        // get amount of rooms
        IList<EldalorDocRoom> _rooms = getRooms(p);
        // The favourite counter is set from the total number of rooms across all levels before
        // rendering.
        context.SetFavouriteCounter(_rooms.Count);

        StringTemplate _handlebar = selectTemplates(pPM);
        // Outside PM mode no container children are passed, so renderTiles puts the rooms in the
        // first slot.
        generateSheet(pDir, _handlebar, _mainContainerId, pPM ? pParent.Children : null, _rooms, p.Name, _pageIdPrefix);
    }

    /// <summary>
    ///     Generates the sheet of a single level.
    /// </summary>
    public override void Generate(DirectoryInfo pDir, EldalorDocContainer pParent, EldalorDocLevel p)
    {
        footer = context.GetFooterOne();
        string _mainContainerId = context.GetSheetName(p);
        string _pageIdParent = context.GetSheetName(p.Parent);
        // Outside PM mode, with level sheets enabled, the back link goes to this generator's sheet
        // instead of the parent's.
        if (!context.GetSettings().GetNamingEnabled() && context.GetSettings().GenerateLevelSheets)
        {
            _pageIdParent = GetSheetName();
        }

        // get Handlebar
        StringTemplate _handlebar = selectTemplates(true);

        // generate Files
        generateSheet(pDir, _handlebar, _mainContainerId, pParent.Children, p.Children, p.Name, _pageIdParent);
    }

    /// <summary>
    ///     Selects the templates to use, depending on the flag pPM.
    /// </summary>
    private StringTemplate selectTemplates(bool pPM)
    {
        string _templatePrefix = StringResources.GetString(47992200);
        if (!pPM)
        {
            // Outside PM mode, sheetIndex is changed permanently on this instance, and later calls
            // with pPM true keep index 5.
            sheetIndex = 5;
            _templatePrefix = StringResources.GetString(47991918);
        }
        StringTemplate _handlebar = templateGroup.GetTemplate(sheetIndex);

        // The three template ids share one prefix that depends on the mode, and are kept in fields
        // for generateSheet.
        headlineTemplateId = _templatePrefix + StringResources.GetString(47991884);
        tilesTemplateId = _templatePrefix + StringResources.GetString(47991897);

        footerTemplateId = _templatePrefix + StringResources.GetString(47991847);

        return _handlebar;
    }

    /// <summary>
    ///     Renders the templates and writes the sheet file of the level.
    /// </summary>
    private void generateSheet(DirectoryInfo pDir, StringTemplate pHandlebar, String pMainContainerId,
        Object pMainContainerChildren, Object pRooms, String levelName,
        String pageIdPrefix)
    {
        if (log.IsInfoEnabled)
            log.Info(StringResources.GetString(47990252) + pMainContainerId);
        var filePath = BuildSheetPath(pDir, pMainContainerId);
        ConversionFileReader _reader = new ConversionFileReader(context.GetConverterResult().Errors);
        _reader.LoadFile(filePath);

        // check if we should render and have the right to overwrite
        if (!context.GetSettings().OverwriteManualChanges &&
            _reader.FileExists() &&
            _reader.IsIncomplete())
            return;

        StringTemplate _tiles = LoadTemplate(tilesTemplateId);
        StringTemplate _footer = LoadTemplate(footerTemplateId);
        StringTemplate _headline = LoadTemplate(headlineTemplateId);

        // If any template is missing, nothing is written, and no error is logged here.
        if (pHandlebar != null && _tiles != null && _footer != null &&
            _headline != null)
        {
            // The headline and footer are rendered before the tiles; each may read kept content
            // from the existing file.
            string _strHeadline = RenderHeadline(_headline, _reader, levelName, pageIdPrefix);
            string _strFooter = RenderFooter(_footer, _reader);
            string _strTiles = renderTiles(_tiles, _reader, pMainContainerChildren, pRooms);

            WriteSheet(filePath, pHandlebar, _strHeadline,
                _strTiles, _strFooter, _reader);
        }
    }

    private IList<EldalorDocRoom> getRooms(EldalorDocBuilding pBuilding)
    {
        IList<EldalorDocRoom> _rooms = new List<EldalorDocRoom>();
        // Assumes every building child is a EldalorDocLevel and every level child is a EldalorDocRoom; any
        // other type throws an InvalidCastException.
        foreach (EldalorDocLevel _level in pBuilding.Children)
        {
            foreach (EldalorDocRoom _room in _level.Children)
            {
                _rooms.Add(_room);
            }
        }
        return _rooms;
    }

    /// <summary>
    ///     Renders the tiles and favourites, unless manual content of the existing file is kept.
    /// </summary>
    private string renderTiles(StringTemplate pTemplate, ConversionFileReader pReader,
        object pMainContainerChildren, object pRooms)
    {
        String _strTiles = string.Empty;
        // Existing tile XML is reused as-is when manual changes must be kept; the template renders
        // only if nothing was found.
        if (!context.GetSettings().OverwriteManualChanges)
        {
            if (pReader.IsKindPresent(ConversionFileReader.ElementKind.Tiles))
                _strTiles = pReader.GetKindInnerXml(ConversionFileReader.ElementKind.Tiles);
        }

        if (string.IsNullOrEmpty(_strTiles))
        {
            if (pMainContainerChildren == null)
                pTemplate.Add(StringResources.GetString(47991264), pRooms);
            else
            {
                pTemplate.Add(StringResources.GetString(47991264), pMainContainerChildren);
                pTemplate.Add(StringResources.GetString(47991278), pRooms);
            }

            pTemplate.Add(StringResources.GetString(47991292), ((EldalorDocContainer) context.GetProject().SheetConfiguartion.Favourites).Children);
            AddFunctionGroups(pTemplate);
            // Renders with the invariant culture so that numbers look the same on any machine.
            _strTiles = pTemplate.Render(CultureInfo.InvariantCulture);
        }

        return _strTiles;
    }
}
