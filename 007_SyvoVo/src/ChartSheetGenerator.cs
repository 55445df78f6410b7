/*
 * Writes the chart sheet for one document into the output directory, keeping manual edits when
 * settings ask for it. Both Generate overloads pass the document to generateSiteContent, which
 * reads any existing sheet file through a ConversionFileReader and loads the main, headline,
 * content and footer templates. Headline and footer come from base class helpers. getSiteContent
 * either reuses the existing Content element or renders the content template. WriteSheet then
 * joins all four parts into the file.
 */
using System;
using System.IO;
using System.Text;
using log4net;
using BelviVel;
using Antlr4.StringTemplate;
using System.Globalization;

/// <summary>
/// generates the chart sheet
/// </summary>
internal sealed class ChartSheetGenerator : SheetGeneratorBase
{
    #region private members

    private static readonly ILog log = LogManager.GetLogger(typeof(ChartSheetGenerator));

    #endregion

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="sheetIndex">Index of the sheet template to use.</param>
    /// <param name="documentBuilder">builder that supplies settings, project and converter result</param>
    public ChartSheetGenerator(int sheetIndex, SheetDocumentBuilder documentBuilder)
        : base(sheetIndex, documentBuilder)
    {
    }

    #region public member

    /// <summary>
    /// The container is passed on as an EldalorDocBase, so containers and plain documents produce
    /// the same kind of sheet.
    /// </summary>
    public override void Generate(DirectoryInfo outputDir, EldalorDocContainer doc)
    {
        this.generateSiteContent(outputDir, doc);
    }

    public override void Generate(DirectoryInfo outputDir, EldalorDocBase doc)
    {
        this.generateSiteContent(outputDir, doc);
    }

    #endregion public member

    #region private member

    /// <summary>
    /// The reader is loaded before any template is touched, because both the skip check and every
    /// render step read the existing file's state from it.
    /// </summary>
    private void generateSiteContent(DirectoryInfo outputDir, EldalorDocBase doc)
    {
        this.footer = this.context.GetFooterFour();
        String sheetName = this.context.GetSheetName(doc);

        if (log.IsInfoEnabled)
        {
            log.Info(StringResources.GetString(47990252) + sheetName);
        }

        String fileName = this.BuildSheetPath(outputDir, sheetName);

        ConversionFileReader reader = new ConversionFileReader(this.context.GetConverterResult().Errors);
        reader.LoadFile(fileName);

        // With OverwriteManualChanges off, a sheet the reader reports as existing and incomplete
        // is left untouched. With it on, the sheet is always rebuilt.
        if (!this.context.GetSettings().OverwriteManualChanges && reader.FileExists() && reader.IsIncomplete())
        {
            return;
        }

        // get templates
        Template templMain = this.templateGroup.GetTemplate(this.sheetIndex);
        Template templHeadline = this.LoadTemplate(StringResources.GetString(47990212));
        Template templContent = this.LoadTemplate(StringResources.GetString(47990181));
        Template templFooter = this.LoadTemplate(StringResources.GetString(47990151));

        // If any of the four templates fails to load, nothing is written and no error is raised
        // here.
        if ((templMain != null) && (templHeadline != null) && (templContent != null) && (templFooter != null))
        {
            String headlineContent = this.RenderHeadline(templHeadline, reader, doc.Name, string.Empty);
            String footerContent = this.RenderFooter(templFooter, reader);
            String siteContent = this.getSiteContent(templContent, reader, this.context.GetProject().Settings.PlaceholderSiteText);

            this.WriteSheet(fileName, templMain, headlineContent, siteContent, footerContent, reader);
        }
    }

    /// <summary>
    /// Returns markup for the content area. Existing content wins only when overwriting is off and
    /// it is non-empty.
    /// </summary>
    private String getSiteContent(Template templTitle, ConversionFileReader reader, String placeholderText)
    {
        String ret = String.Empty;

        // prefer user defined content
        if (!this.context.GetSettings().OverwriteManualChanges)
        {
            Boolean containsSite = reader.IsKindPresent(ConversionFileReader.ElementKind.Content);
            if (containsSite)
            {
                ret = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Content);
            }
        }

        // use org one
        if (String.IsNullOrEmpty(ret))
        {
            String fontName = StringResources.GetString(47989864);

            // An empty or null project font keeps the resource default font.
            if (!String.IsNullOrEmpty(this.context.GetProject().Settings.Font))
            {
                fontName = this.context.GetProject().Settings.Font;
            }

            templTitle.Add(StringResources.GetString(47989878), placeholderText);
            templTitle.Add(StringResources.GetString(47989836), fontName);

            ret = templTitle.Render(CultureInfo.InvariantCulture);
        }

        return ret;
    }

    #endregion private member
}
