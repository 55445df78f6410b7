/*
 * Writes a mapping sheet for a document container from a list of renderer pairs, following the
 * same flow as the chart sheet. GenerateForFunc loads the existing sheet through a
 * ConversionFileReader and stops early when manual changes must be kept. It then loads the main,
 * headline, content and footer templates and renders each part. The content part comes either from
 * the existing file or from the content template, which receives the whole pair list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BelviVel;
using Vis.Lotse.SymConSchemas;
using SyvoVo.Converter.Renderers;
using System.IO;
using log4net;
using Antlr4.StringTemplate;
using System.Globalization;

internal sealed class MappingSheetGenerator : SheetGeneratorBase
{
    #region private members

    private static readonly ILog log = LogManager.GetLogger(typeof(MappingSheetGenerator));

    #endregion
    public MappingSheetGenerator(int sheetIndex, SheetDocumentBuilder documentBuilder)
        : base(sheetIndex, documentBuilder)
    {
    }

    /// <summary>
    /// Only this entry point is overridden, so this generator acts only when a caller passes
    /// renderer pairs.
    /// </summary>
    public override void GenerateForFunc(DirectoryInfo outputDir, EldalorDocContainer doc, IList<Pair<GenericRendererInfo, GenericRendererInfo>> rendererPairs)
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

        // With OverwriteManualChanges off, an existing sheet the reader marks incomplete is
        // skipped. With it on, it is regenerated.
        if (!this.context.GetSettings().OverwriteManualChanges && reader.FileExists() && reader.IsIncomplete())
        {
            return;
        }

        // get templates
        Template templMain = this.templateGroup.GetTemplate(this.sheetIndex);
        Template templHeadline = this.LoadTemplate(StringResources.GetString(47991726));
        Template templContent = this.LoadTemplate(StringResources.GetString(47991705));
        Template templFooter = this.LoadTemplate(StringResources.GetString(47991365));

        // A missing template leaves the sheet unwritten, and no error is raised here.
        if ((templMain != null) && (templHeadline != null) && (templContent != null) && (templFooter != null))
        {
            String headlineContent = this.RenderHeadline(templHeadline, reader, doc.Name, string.Empty);
            String footerContent = this.RenderFooter(templFooter, reader);
            String siteContent = this.getSiteContent(templContent, reader, rendererPairs);

            this.WriteSheet(fileName, templMain, headlineContent, siteContent, footerContent, reader);
        }
    }

    /// <summary>
    /// Existing non-empty content wins when overwriting is off. Otherwise the content template is
    /// rendered.
    /// </summary>
    private String getSiteContent(Template templTitle, ConversionFileReader reader, IList<Pair<GenericRendererInfo, GenericRendererInfo>> rendererPairs)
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
            // The list is added as a single attribute, so the template itself iterates and formats
            // each pair. An empty list still renders the template.
            templTitle.Add(StringResources.GetString(47991264), rendererPairs);

            ret = templTitle.Render(CultureInfo.InvariantCulture);
        }

        return ret;
    }
}
