using System.Globalization;
using System.IO;
using Antlr4.StringTemplate;

using BelviVel;

using log4net;

/// <summary>
/// Notes sheet generator class.
/// </summary>
sealed class NotesSheetGenerator : SheetGeneratorBase
{
    /// <summary>
    /// class logger
    /// </summary>
    static readonly ILog s_log = LogManager.GetLogger(typeof(NotesSheetGenerator));


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="sheetIndex">index of the sheet template to use</param>
    /// <param name="context">document builder context</param>
    public NotesSheetGenerator(int sheetIndex, SheetDocumentBuilder context)
        : base(sheetIndex, context)
    {
    }

    /// <summary>
    /// Create the result file.
    /// </summary>
    /// <param name="outputPath">path where the views folder is found</param>
    public override void Generate(DirectoryInfo outputPath)
    {
        this.footer = this.context.GetFooterThree();

        string functionName = this.context.GetSheetName(this.context.GetProject().SheetConfiguartion.Functions);

        if (s_log.IsInfoEnabled)
        {
            s_log.Info(StringResources.GetString(47990252) + functionName);
        }

        string fullname = this.BuildSheetPath(outputPath, functionName);

        ConversionFileReader reader = new ConversionFileReader(this.context.GetConverterResult().Errors);

        // The file is loaded before the skip check because the same reader decides whether to skip
        // and also supplies the previous body that RenderNotes keeps.
        reader.LoadFile(fullname);

        // Generation is skipped only when all three conditions hold. With OverwriteManualChanges
        // set, an existing file is always regenerated.
        if (!this.context.GetSettings().OverwriteManualChanges &&     // not overwriting manual changes
            reader.FileExists() &&                              // and previous report file exists
            reader.IsIncomplete())
        {
            return;                                                    // ..don't overwrite and skip generation
        }

        Template tmplShell = this.templateGroup.GetTemplate(this.sheetIndex);
        Template tmplHeadline = this.LoadTemplate(StringResources.GetString(47992165));
        Template tmplNotes = this.LoadTemplate(StringResources.GetString(47992133));
        Template tmplFooter = this.LoadTemplate(StringResources.GetString(47992102));

        // If any template cannot be loaded, no file is written and nothing is logged.
        if (tmplShell != null && tmplHeadline != null && tmplNotes != null && tmplFooter != null)
        {
            string headline = this.RenderHeadline(tmplHeadline, reader, this.context.GetProject().SheetConfiguartion.Functions.Name, string.Empty);

            string footerText = this.RenderFooter(tmplFooter, reader);

            string notes = this.RenderNotes(tmplNotes, reader);

            // create Sheet
            this.WriteSheet(fullname, tmplShell, headline, notes, footerText, reader);
        }
    }

    /// <summary>
    /// Render the notes, taking the previous content if manual changes are kept.
    /// </summary>
    private string RenderNotes(Template template, ConversionFileReader reader)
    {
        string notes = string.Empty;

        if (!this.context.GetSettings().OverwriteManualChanges)
        {
            bool present = reader.IsKindPresent(ConversionFileReader.ElementKind.Body);
            if (present)
            {
                notes = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Body);
            }
        }

        // An absent or empty previous body also falls back to rendering, so a sheet whose body was
        // emptied gets regenerated content.
        if (string.IsNullOrEmpty(notes))
        {
            this.AddFunctionGroups(template);
            // InvariantCulture keeps numbers in the output independent of the machine's culture.
            notes = template.Render(CultureInfo.InvariantCulture);
        }

        return notes;
    }
}
