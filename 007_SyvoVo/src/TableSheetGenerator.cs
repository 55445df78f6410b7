using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Antlr4.StringTemplate;
using BelviVel;
using SyvoVo.Converter;
using log4net;

// ReSharper disable StringLiteralTypo

/// <summary>
/// Generation code of sheets which list the child-elements of a container in a table.
/// </summary>
internal sealed class TableSheetGenerator : SheetGeneratorBase
{
    /// <summary>
    /// Class initialization.
    /// </summary>
    /// <param name="sheetIndex">Index of the sheet template to use.</param>
    /// <param name="documentBuilder">The builder of the sheet document.</param>
    public TableSheetGenerator(int sheetIndex, SheetDocumentBuilder documentBuilder)
        : base(sheetIndex, documentBuilder) { }
    /// <summary>
    /// The logger of this class.
    /// </summary>
    private static readonly ILog sLogger = LogManager.GetLogger(typeof(TableSheetGenerator));

    /// <summary>
    /// Generate a sheet which lists the child-elements in a table.
    /// </summary>
    /// <param name="targetDir">Generate the files into this directory.</param>
    /// <param name="container">The information about the container we have to
    /// generate (written to the file).</param>
    /// <param name="partElems">The (top level) child-elements written to the table.</param>
    /// <param name="humanReadableNames">Use mapping to get more user friendly element names.</param>
    public override void Generate(DirectoryInfo targetDir, EldalorDocContainer container,
        IList<EldalorDocBase> partElems, bool humanReadableNames)
    {
        // The footer depends on whether user friendly names are used.
        if (humanReadableNames)
        {
            footer = context.GetFooterTwo();
        }
        else
        {
            footer = context.GetFooterFour();
        }
        // Determine location of file to create...
        string sheetName = context.GetSheetName(container);
        if (sLogger.IsInfoEnabled) sLogger.Info(StringResources.GetString(47990252) + sheetName);
        string targetFullname = BuildSheetPath(targetDir, sheetName);
        var reader = new ConversionFileReader(context.GetConverterResult().Errors);
        reader.LoadFile(targetFullname);
        // While manual changes are kept, an existing file that the reader reports as incomplete is
        // left untouched.
        if (!context.GetSettings().OverwriteManualChanges
            && reader.FileExists()
            && reader.IsIncomplete())
        {
            return;
        }

        /*
         * Get the sheet, headline, content and footer template.
         */
        Template fileTemplate = templateGroup.GetTemplate(sheetIndex);
        Template headlineTemplate = LoadTemplate(StringResources.GetString(47992070));
        Template contentTemplate = LoadTemplate(StringResources.GetString(47992305));
        Template footerTemplate = LoadTemplate(StringResources.GetString(47992285));
        // If any template is missing, generation stops without a log entry and no file is written.
        if ((fileTemplate == null) || (headlineTemplate == null) ||
            (contentTemplate == null) || (footerTemplate == null))
        {
            return;
        }
        string headlineText = RenderHeadline(headlineTemplate, reader, container.Name, string.Empty);
        string footerText = RenderFooter(footerTemplate, reader);
        string contentText = RenderContent(contentTemplate, reader, partElems);
        // Unlike link sheets, there is no error path here: once all templates load, the file is
        // always written.
        WriteSheet(targetFullname, fileTemplate, headlineText, contentText, footerText, reader);
    }

    /// <summary>
    /// Render the table of child-elements, or take it from the existing file if
    /// manual changes must be kept.
    /// </summary>
    private string RenderContent(Template contentTemplate, ConversionFileReader reader, IList<EldalorDocBase> partElems)
    {
        string content = string.Empty;
        // While manual changes are kept, the existing table is reused. An empty or absent content
        // section is generated again.
        if (!context.GetSettings().OverwriteManualChanges)
        {
            if (reader.IsKindPresent(ConversionFileReader.ElementKind.Content))
            {
                content = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Content);
            }
        }
        if (String.IsNullOrEmpty(content))
        {
            // The child list is handed to the template as given. Rendering uses the invariant
            // culture so the output does not depend on the machine's locale.
            contentTemplate.Add(StringResources.GetString(47991264), partElems);
            content = contentTemplate.Render(CultureInfo.InvariantCulture);
        }
        return content;
    }
}
