using System;
using System.Globalization;
using System.IO;
using Antlr4.StringTemplate;
using BelviVel;
using log4net;

/// <summary>
/// Erzeugt das Reifegradmodell.
/// </summary>
sealed class OverviewSheetGenerator : SheetGeneratorBase
{
    #region Fields (1) 

    /// <summary>
    /// Der Logger.
    /// </summary>
    static readonly ILog logger = LogManager.GetLogger(typeof(OverviewSheetGenerator));

    #endregion Fields 

    #region Constructors (1) 

    /// <summary>
    /// Initialisiert eine neue Instanz der OverviewSheetGenerator-Klasse.
    /// </summary>
    /// <param name="sheetIndex">Index der zu verwendenden Blattvorlage.</param>
    /// <param name="builder">Der Dokumentkontext.</param>
    public OverviewSheetGenerator(int sheetIndex, SheetDocumentBuilder builder)
        : base(sheetIndex, builder)
    {
    }

    #endregion Constructors 

    #region Public Methods 

    /// <summary>
    /// Erstellt die Ausgabedaten des Generators.
    /// </summary>
    /// <param name="outputDirPath"> Ausgabeverzeichnis der generierten Datei.</param>
    /// <param name="root">Die Wurzel der Navigatordoc.</param>
    public override void Generate(DirectoryInfo outputDirPath, EldalorDocContainer root)
    {
        footer = context.GetFooterOne();

        string sheetName = this.GetSheetName();
        if (logger.IsInfoEnabled)
            logger.Info("Generiere Reifegrad aus jrc-File: " + sheetName);

        #region Ausgabedaten generieren

        string filePath = this.BuildSheetPath(outputDirPath, sheetName);

        // The existing file is read first, because the overwrite check and every render step below
        // take their content from it.
        ConversionFileReader reader = new ConversionFileReader(context.GetConverterResult().Errors);
        reader.LoadFile(filePath);

        // When manual changes must be kept, an existing file that the reader reports as incomplete
        // is left untouched and nothing is written.
        if (!context.GetSettings().OverwriteManualChanges)
            if (reader.FileExists()
                && reader.IsIncomplete())
                return;
        Template masterTemplate = templateGroup.GetTemplate(sheetIndex);
        Template formatTemplate = this.LoadTemplate("format_breadcrumb");
        Template elementFormat = this.LoadTemplate("format_element");
        Template lastElementFormat = this.LoadTemplate("format_lastelement");
        

        // If any of the four templates is missing, the method ends without writing a page and
        // without logging.
        if ((masterTemplate != null) && (formatTemplate != null)
                && (elementFormat != null) && (lastElementFormat != null))
        {
            string headlineContent = RenderHeadline(formatTemplate, reader, CreateReifeProcess(), System.String.Empty);                                        
            string footerContent = RenderFooter(lastElementFormat, reader);
            // Only the root's direct children go into the breadcrumb, not the deeper levels.
            string breadcrumbContent = GetBreadCrumbIsInList(elementFormat, reader, root.Children);
            WriteSheet(filePath, masterTemplate, headlineContent, breadcrumbContent, footerContent, reader);
        }
        #endregion
    }

    #endregion Public Methods 

    #region Private Methods 

    /// <summary>
    /// Erzeugt den ReifeProzess.
    /// </summary>
    /// <returns>Gerenderter Inhalt oder ein leerer String.</returns>
    private string CreateReifeProcess()
    {
        // Stays empty when the template group has no "inner_minutestep" template.
        string myOutput = String.Empty;
        Template myTemplate = templateGroup.GetTemplateByName("inner_minutestep");
        if (myTemplate != null)
        {
            myOutput = myTemplate.Render();
        }
        return myOutput;
    }
    #endregion Private Methods

    #region Private Methods 

    /// <summary>
    /// Bestimmt die BreadCrumbsinnerelemente 
    /// und instanziiert die gegebene Instanz für jedes BreadCrumbs-Element.
    /// </summary>
    /// <param name="elementFormat">Formatvorlage eines BreadCrumb-Knotens.</param>
    /// <param name="reader">Die eingelesene Ausgabedatei.</param>
    /// <param name="docNodeList">BreadCrumbs-Container-Element der ELDALOR-Online-Hilfe.</param>
    /// <returns>Instanzierter BreadCrumbsElement.</returns>
    private string GetBreadCrumbIsInList(Template elementFormat, ConversionFileReader reader, System.Collections.Generic.List<EldalorDocBase> docNodeList)
    {
        string myOutputString = string.Empty;
        // has this template an other value to set?
        if (!context.GetSettings().OverwriteManualChanges)
        {
            // When manual changes must be kept, the inner XML already in the file for this element
            // is reused instead of being regenerated.
            if(reader.IsKindPresent(ConversionFileReader.ElementKind.Overviewintroductiontimes))
                myOutputString = reader.GetKindInnerXml(ConversionFileReader.ElementKind.Overviewintroductiontimes);
        }
        // Content that is missing or empty counts as absent, so an emptied element is rendered
        // again from the node list.
        if (string.IsNullOrEmpty(myOutputString))
        {
            elementFormat.Add("breadcrumbelements", docNodeList);

            // Template ausgeben
            myOutputString = elementFormat.Render(System.Globalization.CultureInfo.InvariantCulture);
        }
        return myOutputString;
    }
    #endregion Private Methods 
}
