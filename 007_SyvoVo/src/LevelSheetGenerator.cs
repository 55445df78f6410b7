using System;
using System.Globalization;
using System.IO;
using BelviVel;
using log4net;
using StringTemplate = Antlr4.StringTemplate.Template;

/// <summary>
///     Generates the level navigation sheet of a building: one entry per level, each linking to the
///     level's sheet (made by BuildingSheetGenerator).
/// </summary>
internal sealed class LevelSheetGenerator : SheetGeneratorBase
{
    public LevelSheetGenerator(int pSheetIndex, SheetDocumentBuilder pContext)
        : base(pSheetIndex, pContext)
    {
    }

    private static readonly ILog log = LogManager.GetLogger(typeof (LevelSheetGenerator));

    /// <summary>
    ///     In PM mode (more than one building) the sheet is the building's own sheet and links back to
    ///     the start sheet; otherwise the building sheet is the start sheet itself.
    /// </summary>
    public override void Generate(DirectoryInfo pDir, EldalorDocContainer pParent, EldalorDocBuilding p, Boolean pPM)
    {
        footer = context.GetFooterOne();
        string _mainContainerId = pPM ? context.GetSheetName(p) : GetSheetName();
        string _pageIdParent = pPM ? GetSheetName() : string.Empty;

        if (log.IsInfoEnabled)
            log.Info(StringResources.GetString(47990252) + _mainContainerId);
        var filePath = BuildSheetPath(pDir, _mainContainerId);
        ConversionFileReader _reader = new ConversionFileReader(context.GetConverterResult().Errors);
        _reader.LoadFile(filePath);

        // check if we should render and have the right to overwrite
        if (!context.GetSettings().OverwriteManualChanges &&
            _reader.FileExists() &&
            _reader.IsIncomplete())
            return;

        StringTemplate _handlebar = templateGroup.GetTemplate(sheetIndex);
        StringTemplate _headline = LoadTemplate("level_headline");
        StringTemplate _content = LoadTemplate("level_content");
        StringTemplate _footer = LoadTemplate("level_footer");

        if (_handlebar != null && _headline != null && _content != null && _footer != null)
        {
            string _strHeadline = RenderHeadline(_headline, _reader, p.Name, _pageIdParent);
            string _strFooter = RenderFooter(_footer, _reader);
            string _strContent = string.Empty;
            if (!context.GetSettings().OverwriteManualChanges && _reader.IsKindPresent(ConversionFileReader.ElementKind.Content))
                _strContent = _reader.GetKindInnerXml(ConversionFileReader.ElementKind.Content);
            if (string.IsNullOrEmpty(_strContent))
            {
                _content.Add(StringResources.GetString(47991264), p.Children);
                _strContent = _content.Render(CultureInfo.InvariantCulture);
            }

            WriteSheet(filePath, _handlebar, _strHeadline, _strContent, _strFooter, _reader);
        }
    }
}
