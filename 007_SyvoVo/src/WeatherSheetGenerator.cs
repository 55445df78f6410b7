using System;
using System.IO;
using System.Collections.Generic;

using log4net;
using BelviVel;
using Antlr4.StringTemplate;
using System.Globalization;

/// <summary>
/// Zur Erzeugung einer Wetterseite in der Anlagenansicht.
/// </summary>
internal sealed class WeatherSheetGenerator : SheetGeneratorBase
{
  #region Fields
  /// <summary>
  /// Für Log4net.
  /// </summary>
  private static readonly ILog log = LogManager.GetLogger(typeof(WeatherSheetGenerator));
  #endregion   
 
  #region Constructor
  /// <summary>
  /// Konstruktor.
  /// </summary>
  /// <param name="sheetIndex">Index der zu verwendenden Blattvorlage.</param>
  /// <param name="context">
  /// <see cref="SheetDocumentBuilder"/>-Container mit den für den Erzeugungsvorgang
  /// verwendeten Ressourcen.
  /// </param>
  public WeatherSheetGenerator(Int32 sheetIndex, SheetDocumentBuilder context) : base(sheetIndex, context) { }
  #endregion

  #region Methoden

  /// <summary>
  /// Generiert die Datei.
  /// </summary>
  /// <param name="MainFilesRootDirectory">Verzeichnis in dem die Datei generiert wird.</param>
  /// <param name="DocContainer">DocContainer der im Erzeugungsvorgang mit einfließt.</param>
  /// <param name="DocCentralSiteObjectCache">Cache mit <see cref="EldalorDocCentralSite"/>-Objekten die für eine Wetterseite verwendet werden.</param>
  /// <param name="IsLightBackgroundColor">
  /// <c>true</c>, wenn ein heller Hintergrund ist, <c>false</c> für einen dunklen Hintergrund.
  /// </param>
  public override void Generate(DirectoryInfo MainFilesRootDirectory, EldalorDocContainer DocContainer, IList<EldalorDocBase> DocCentralSiteObjectCache, Boolean IsLightBackgroundColor)
  {
    footer = context.GetFooterFour();
    String processingContainerName = context.GetSheetName(DocContainer);
    if (log.IsInfoEnabled)
    {
      log.Info("Processing: " + processingContainerName);
    }

    String sheetPath = BuildSheetPath(MainFilesRootDirectory, processingContainerName);
    ConversionFileReader reader = new ConversionFileReader(context.GetConverterResult().Errors);

    reader.LoadFile(sheetPath);
    // A sheet changed by hand is left untouched unless overwriting is allowed.
    if (!context.GetSettings().OverwriteManualChanges)
    {
      if (reader.FileExists() && reader.IsIncomplete())
      {
        return;
      }
    }

    Template sheetTemplate = templateGroup.GetTemplate(sheetIndex);
    Template headlinePart = LoadTemplate(StringResources.GetString(47991344));
    Template weatherGridPart = LoadTemplate(StringResources.GetString(47991325));
    Template footerPart = LoadTemplate(StringResources.GetString(47991499));

    // If any template is missing, no file is written.
    if ((sheetTemplate != null) && (headlinePart != null) && (weatherGridPart != null) && (footerPart != null))
    {
      String headlineContent = RenderHeadline(headlinePart, reader, DocContainer.Name, String.Empty);
      String footerContent = RenderFooter(footerPart, reader);

      String contentOfDifferSection = InsertcontentInTemplate(weatherGridPart, reader, DocCentralSiteObjectCache);

      WriteSheet(sheetPath, sheetTemplate, headlineContent, contentOfDifferSection, footerContent, reader);

    }
  }
  /// <summary>
  /// Einfügen des differierenden Inhaltes in das Template.
  /// </summary>
  /// <param name="WeatherGridTemplate">Das zu befüllende Template.</param>
  /// <param name="Reader">Beinhaltet die zu generierende Datei und den HashCode.</param>
  /// <param name="DocCentralSiteObjectCache">Listet die WetterSheets auf.</param>
  /// <returns>Der die Wettertabelle beinhaltet.</returns>
  private String InsertcontentInTemplate(Template WeatherGridTemplate, ConversionFileReader Reader, IList<EldalorDocBase> DocCentralSiteObjectCache)
  {
    String differSectionContent = String.Empty;
    // A differ section that already exists is reused. If it is missing or empty, the grid is
    // regenerated.
    if (!context.GetSettings().OverwriteManualChanges)
    {
      if (Reader.IsKindPresent(ConversionFileReader.ElementKind.DifferSection))
      {
        differSectionContent = Reader.GetKindInnerXml(ConversionFileReader.ElementKind.DifferSection);
      }
    }

    if (String.IsNullOrEmpty(differSectionContent))
    {
      GenerateWeatherGridVertical(WeatherGridTemplate, DocCentralSiteObjectCache);
      // Invariant culture keeps the output the same on every machine.
      differSectionContent = WeatherGridTemplate.Render(CultureInfo.InvariantCulture);
    }
    return differSectionContent;
  }

  /// <summary>
  /// Verteilt <paramref name="DocCentralSiteObjectCache"/> Vertikal.
  /// </summary>
  /// <param name="WeatherGridTemplate">Das zu befüllende Template.</param>
  /// <param name="DocCentralSiteObjectCache">Listet die WetterSheets auf.</param>
  private void GenerateWeatherGridVertical(Template WeatherGridTemplate, IList<EldalorDocBase> DocCentralSiteObjectCache)
  {
    // With no entries, no column attributes are set. This also keeps the placeholder branch from
    // reading index 0 of an empty list.
    if (DocCentralSiteObjectCache.Count == 0)
    {
      return;
    }

    Int32 weatherGridVisibleColumnCount = context.GetOptionsSource().GetSettings().WeatherSheet_VisibleColumnCount;

    // Pads the entry count up to a multiple of the column count. For example, 10 entries in 4
    // columns give 4 - 2 = 2. When the count divides evenly the result equals the column count, so
    // it is reset to 0.
    Int32 missingElements = weatherGridVisibleColumnCount - (DocCentralSiteObjectCache.Count % weatherGridVisibleColumnCount);
    if (missingElements == weatherGridVisibleColumnCount)
    {
      missingElements = 0;
    }

    // Every column gets this many entries, e.g. 10 / 4 = 2. The column count must be positive,
    // because zero throws at the modulo.
    Int32 countElementLastColumn = DocCentralSiteObjectCache.Count / weatherGridVisibleColumnCount;
    // The leftover entries go one each to the leftmost columns. With 10 entries in 4 columns, the
    // columns hold 3, 3, 2 and 2.
    Int32 countElementFirstColumn = DocCentralSiteObjectCache.Count % weatherGridVisibleColumnCount;

    // Placeholders are added only when the entries do not divide evenly, so that all columns end
    // at the same length.
    Boolean raisePlaceholder = (countElementFirstColumn != 0);
    Int32 i = 0;
    //Für jede Spalte
    List<IList<EldalorDocBase>> list = new List<IList<EldalorDocBase>>();
    // Fills column by column, so entries keep their list order from top to bottom, then left to
    // right.
    for (Int32 d = 0; d < weatherGridVisibleColumnCount; d++)
    {
      IList<EldalorDocBase> column = new List<EldalorDocBase>();
      list.Add(column);
      WeatherGridTemplate.Add(StringResources.GetString(47991480) + d, column);
      //Für alle Zeilen außer der Letzten
      for (Int32 x = 0; x < countElementLastColumn; x++)
      {
        column.Add(DocCentralSiteObjectCache[i]);
        i++;
      }
      if (countElementFirstColumn > 0)
      {
        column.Add(DocCentralSiteObjectCache[i]);
        i++;
        countElementFirstColumn--;
      }
      else if (raisePlaceholder)
      {
        EldalorDocWeatherPlaceholder WeatherPlaceHolder;
        // The kind of placeholder is chosen from the parent of the first entry only.
        if ((DocCentralSiteObjectCache[0].Parent is EldalorDocCentralSite) && ((DocCentralSiteObjectCache[0].Parent as EldalorDocCentralSite).FunctionName == StringResources.GetString(47991429)))
        {
          WeatherPlaceHolder = new EldalorDocWeatherPlaceholder(StringResources.GetString(47991449), null);
          WeatherPlaceHolder.Force4uHeightForAllInGroup = true;
          column.Add(WeatherPlaceHolder);
          // The total entry count is passed, not the column's position.
          context.RegisterLabel(WeatherPlaceHolder, DocCentralSiteObjectCache.Count);
        }
        else
        {
          WeatherPlaceHolder = new EldalorDocWeatherPlaceholder(StringResources.GetString(47991449), null);
          column.Add(WeatherPlaceHolder);
          context.RegisterLabel(WeatherPlaceHolder, DocCentralSiteObjectCache.Count);
        }
      }
    }
  }

  #endregion
}
