/*
 * Builds sheet output from StringTemplate group files spread over several folders and reports
 * problems into a shared converter result. The template file lists are fixed at construction. A
 * caller loads the configuration, validates that the files exist, builds the template group, then
 * imports the remaining files and registers renderers, and finally gets, renders and writes
 * templates. Later steps read state set by earlier ones: the extended folder comes from the
 * configuration or GenerateSheets, the basis folder from GenerateSheets, and the group from
 * LoadTemplateGroup. RegisterRenderers and RenderText fail with a null reference if called before
 * these are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Antlr4.StringTemplate;
using Antlr4.StringTemplate.Misc;
using SyvoVo.Converter;
using SyvoVo.Converter.Renderers;
using BelviVel;
using log4net;
using Vis.Lotse.SymConSchemas;

internal sealed class SheetGenerator {
    /// <summary>
    /// Created by LoadTemplateGroup. Every later import and renderer registration goes into this
    /// one group, so a lookup sees templates from all imported files.
    /// </summary>
    private TemplateGroup tg;
    /// <summary>
    /// These lists are checked against different folders: the general names against the basis
    /// folder, the dtp4 names against the extended folder passed to GenerateSheets, and the default
    /// names against the extended folder.
    /// </summary>
    private readonly IList<string> generalTemplates = new List<string>();
    private readonly IList<string> dtp4Templates = new List<string>();
    private readonly IList<string> defaultTemplates = new List<string>();
    protected SheetDocumentBuilder context;
    /// <summary>
    /// Set by LoadConfiguration from the configured sub-folder. If it is still null, GenerateSheets
    /// sets it to its extended-folder argument; once set, GenerateSheets leaves it alone.
    /// </summary>
    private DirectoryInfo extendedFolder;
    /// <summary>
    /// Set only by GenerateSheets. RegisterRenderers reads the configuration and style files from
    /// here.
    /// </summary>
    private DirectoryInfo basisFolder;

    private bool _succeeded;
    private SheetTemplateConf _settings;
    private string _outputFileName;
    private string sheetName;
    private string rowHeight;
    private string headerHeight;
    private string documentTitle;

    /// <summary>
    /// Settings start as defaults until LoadConfiguration replaces them. The lists are filled once
    /// here, so repeated validation or loading uses the same names.
    /// </summary>
    public SheetGenerator(SheetDocumentBuilder pContext) {
        SetSettings(new SheetTemplateConf());
        FillTemplateLists();
        context = pContext;
    }

    private static readonly ILog LOGGER = LogManager.GetLogger(typeof(SheetGenerator));

    public bool GetSucceeded() {
        return _succeeded;
    }

    public void SetSucceeded(bool value) {
        _succeeded = value;
    }

    public SheetTemplateConf GetSettings() {
        return _settings;
    }

    public void SetSettings(SheetTemplateConf value) {
        _settings = value;
    }

    public string GetOutputFileName() {
        return _outputFileName;
    }

    public void SetOutputFileName(string value) {
        _outputFileName = value;
    }

    public string GetSheetName() {
        return sheetName;
    }

    public void SetSheetName(string value) {
        sheetName = value;
    }

    public string GetRowHeight() {
        return rowHeight;
    }

    public void SetRowHeight(string value) {
        rowHeight = value;
    }

    public string GetHeaderHeight() {
        return headerHeight;
    }

    public void SetHeaderHeight(string value) {
        headerHeight = value;
    }

    public string GetDocumentTitle() {
        return documentTitle;
    }

    public void SetDocumentTitle(string value) {
        documentTitle = value;
    }

    private void FillTemplateLists() {
        FillGeneralTemplateList();
        FillDtp4TemplateList();
        FillDefaultTemplateList();
    }

    /// <summary>
    /// One general template file per distinct template name; the set drops duplicates so two object
    /// type ids sharing a template name give only one "&lt;name&gt;.stg" entry.
    /// </summary>
    private void FillGeneralTemplateList() {

        // all templates whose names differ
        HashSet<string> _namesSet = new HashSet<string>();
        foreach (KeyValuePair<int, string> pair in TemplateNames.GetInstance().GetNames()) {
            _namesSet.Add(pair.Value);
        }

        string template;
        // A HashSet has no defined order, so the general entries may come in any order. The
        // configuration and style files always follow them at the end.
        foreach (string name in _namesSet) {
            template = name + ".stg";
            generalTemplates.Add(template);
        }

        generalTemplates.Add("Sheets/configuration.stg");
        generalTemplates.Add("Sheets/style.stg");
    }

    private void FillDtp4TemplateList() {
        dtp4Templates.Add("Sheets/sheetProlog4.stg");
        dtp4Templates.Add("Sheets/sheetEpilog4.stg");
        dtp4Templates.Add("Sheets/routerLabels.stg");
        dtp4Templates.Add("Sheets/userLabels.stg");
        dtp4Templates.Add("Sheets/secureView.stg");
    }

    /// <summary>
    /// GenerateSheets succeeds only if every file here exists in the extended folder. The list
    /// includes renderer prefix files such as Switch, BasicRefValue and Dimmer, which
    /// RegisterRenderers later imports from that same folder.
    /// </summary>
    private void FillDefaultTemplateList() {
        defaultTemplates.Add("Sheets/defaultDesigner.stg");
        defaultTemplates.Add("Sheets/defaultDesignerOutletStrip.stg");
        defaultTemplates.Add("Sheets/defaultRenderers.stg");
        defaultTemplates.Add("Sheets/defaultTexts.stg");
        defaultTemplates.Add("Sheets/defaultCss.stg");
        defaultTemplates.Add(StringResources.GetString(47999544));
        defaultTemplates.Add(StringResources.GetString(47998049));
        defaultTemplates.Add("Sheets/Switch.stg");
        defaultTemplates.Add(StringResources.GetString(47999936));
        defaultTemplates.Add(StringResources.GetString(47995092));
        defaultTemplates.Add("Sheets/BasicRefValue.stg");
        defaultTemplates.Add(StringResources.GetString(47997106));
        defaultTemplates.Add(StringResources.GetString(47999289));
        defaultTemplates.Add(StringResources.GetString(47996161));
        defaultTemplates.Add("Sheets/Dimmer.stg");
        defaultTemplates.Add(StringResources.GetString(47995816));
        defaultTemplates.Add(StringResources.GetString(48000347));
        defaultTemplates.Add(StringResources.GetString(47998232));
        defaultTemplates.Add(StringResources.GetString(48000492));
        defaultTemplates.Add(StringResources.GetString(47999591));
        defaultTemplates.Add(StringResources.GetString(47997699));
        defaultTemplates.Add(StringResources.GetString(47998776));
        defaultTemplates.Add(StringResources.GetString(47999422));
        defaultTemplates.Add(StringResources.GetString(48000395));
        defaultTemplates.Add(StringResources.GetString(47994431));
        defaultTemplates.Add(StringResources.GetString(47996366));
    }

    /// <summary>
    /// Errors are counted before and after loading, so the result is true only when the loader
    /// added none. With two earlier errors and none added, 2 equals 2 and the result is true. Old
    /// sheet files are deleted first, even if loading then fails.
    /// </summary>
    public bool LoadConfiguration(DirectoryInfo pBasisFolder, IList<ConverterError> pResultErrors) {
        int oldErrorCount = pResultErrors.Count;
        DeleteSheetsInFolder(pBasisFolder);
        string xmlFile = Path.Combine(pBasisFolder.FullName, "SheetConfig.xml");
        // The loader reports into pResultErrors. Its settings replace the current ones even when
        // it added errors.
        SetSettings(new SheetTemplateConfLoader(xmlFile, pResultErrors).Load());
        if (!string.IsNullOrEmpty(GetSettings().Folder) && GetSettings().Folder != "") {
            // A relative Folder is placed under the basis folder; an absolute one replaces it
            // entirely, as Path.Combine does. When Folder is empty, extendedFolder keeps its
            // earlier value.
            extendedFolder = new DirectoryInfo(Path.Combine(pBasisFolder.FullName, GetSettings().Folder));
        }
        return oldErrorCount == pResultErrors.Count;
    }

    private void DeleteSheetsInFolder(DirectoryInfo pBasisFolder) {
        try {
            // The first failure, such as a locked file, ends the loop and is only logged, so
            // configuration loading still goes ahead.
            foreach (FileInfo fi in pBasisFolder.GetFiles("*.doc.*")) {
                fi.Delete();
            }
        } catch (Exception e) {
            LOGGER.Error("Wurde an dem Inputverzeichnis geändert?", e);
        }
    }

    /// <summary>
    /// Runs three stages, each only if the previous one succeeded: general files under the basis
    /// folder, dtp4 files under pExtendedFolder, then default files under the extended folder. Only
    /// stages that ran can add errors to pErrors. Succeeded keeps the result of the last stage that
    /// ran.
    /// </summary>
    public bool GenerateSheets(DirectoryInfo pBasisFolder,
        DirectoryInfo pExtendedFolder,
        IList<ConverterError> pErrors) {
        basisFolder = pBasisFolder;
        SetSucceeded(false);
        LOGGER.Info("===Check files existence at folder" + pBasisFolder.FullName);
        IList<string> generalFiles = BuildFilenamesFromFolder(pBasisFolder, generalTemplates);
        SetSucceeded(TemplateValidator.ValidateAll(generalFiles, "1.0", pErrors));
        if (GetSucceeded()) {
            LOGGER.Info("===Check files existence at folder" + pExtendedFolder.FullName);
            IList<string> dtp4Files = BuildFilenamesFromFolder(pExtendedFolder, dtp4Templates);
            SetSucceeded(TemplateValidator.ValidateAll(dtp4Files, "1.0", pErrors));
        }
        if (GetSucceeded()) {
            // A folder named in the configuration takes precedence; pExtendedFolder is only the
            // fallback.
            if (extendedFolder == null) {
                extendedFolder = pExtendedFolder;
            }
            LOGGER.Info("===Check files existence at folder" + pExtendedFolder.FullName);
            IList<string> defaultFiles = BuildFilenamesFromFolder(extendedFolder, defaultTemplates);
            SetSucceeded(TemplateValidator.ValidateAll(defaultFiles, "1.0", pErrors));
        }
        return GetSucceeded();
    }

    /// <summary>
    /// Joins each name to the folder in list order without checking that the file exists.
    /// </summary>
    private IList<string> BuildFilenamesFromFolder(DirectoryInfo pDir, IList<string> pFiles) {
        IList<string> result = new List<string>();
        String pathFile;
        foreach (string file in pFiles) {
            pathFile = Path.Combine(pDir.FullName, file);
            result.Add(pathFile);
        }
        return result;
    }

    /// <summary>
    /// General files are parsed with '$' as the start and stop delimiter, as in $name$. The files
    /// imported later by RegisterRenderers use the library's default delimiters instead.
    /// </summary>
    public void LoadTemplateGroup(DirectoryInfo pS2artFolder) {
        tg = new TemplateGroupDirectory(pS2artFolder.FullName, '$', '$');

        IList<string> files = BuildFilenamesFromFolder(pS2artFolder, generalTemplates);
        foreach (string file in files) {
            tg.ImportTemplates(new TemplateGroupFile(file, '$', '$'));
        }
    }

    /// <summary>
    /// Must run after LoadTemplateGroup and GenerateSheets, because it imports into tg and reads
    /// basisFolder and extendedFolder. Defaults and element prefixes come from the extended folder,
    /// dtp4 files from pS2artFolder, and configuration and style from the basis folder.
    /// </summary>
    public void RegisterRenderers(DirectoryInfo pS2artFolder) {
        SynchronizeTemplateGroup(extendedFolder, "Sheets/defaultDesigner.stg");
        SynchronizeTemplateGroup(extendedFolder, "Sheets/defaultDesignerOutletStrip.stg");
        SynchronizeTemplateGroup(pS2artFolder, "Sheets/sheetProlog4.stg");
        SynchronizeTemplateGroup(pS2artFolder, "Sheets/sheetEpilog4.stg");
        SynchronizeTemplateGroup(pS2artFolder, "Sheets/routerLabels.stg");
        SynchronizeTemplateGroup(pS2artFolder, "Sheets/userLabels.stg");
        SynchronizeTemplateGroup(pS2artFolder, "Sheets/secureView.stg");
        SynchronizeTemplateGroup(extendedFolder, "Sheets/defaultRenderers.stg");
        SynchronizeTemplateGroup(extendedFolder, "Sheets/defaultTexts.stg");
        SynchronizeTemplateGroup(extendedFolder, "Sheets/defaultCss.stg");
        SynchronizeTemplateGroup(basisFolder, "Sheets/configuration.stg");
        SynchronizeTemplateGroup(basisFolder, "Sheets/style.stg");
        tg.RegisterRenderer(typeof(EldalorDocBuilding), new BuildingSheetRenderer(context));
        tg.RegisterRenderer(typeof(EldalorDocLevel), new LevelNameFormatter(context));
        tg.RegisterRenderer(typeof(EldalorDocRoom), new RoomFormatter(context));
        tg.RegisterRenderer(typeof(EldalorDocControlGroup), new ControlGroupFormatter(context));
        // Each element renderer first imports its own prefix file from the extended folder, then
        // is registered for its type.
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocSwitch), new SwitchFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocBasicRefValue), new BasicRefValueFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocBasicRefValueOffset),
            new BasicRefValueOffsetRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocBlindControl), new BlindControlRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocDimmer), new DimmerAttributeRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocSlatBlind), new SlatBlindFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocMultiReadOnly), new MultiReadOnlyRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocColourControl), new ColourControlFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocBinaryDisplay), new BinaryDisplayFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocCsChart), new CsChartFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocTimeSwitch), new GenericDocFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocTunableWhiteControl),
            new TunableWhiteRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocDimmerKnob), new DimmerKnobRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocStoreScene), new DefaultFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocFunction), new FunctionSymbolRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocQuickLink), new QuickLinkFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocWeatherAnalogValue), new WeatherValueFormatter(context));
        // The three weather types share one formatter class, but each type gets its own instance.
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocWeatherBinaryValue), new WeatherValueFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocWeatherPlaceholder), new WeatherValueFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocControlMode), new ControlModeFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocControlModeSwitchOver),
            new ControlModeSwitchFormatter(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocAnalogDisplayControl),
            new AnalogDisplayRenderer(context));
        RegisterElementRenderer(extendedFolder, typeof(EldalorDocColourDisplay), new ColourDisplayRenderer(context));
        tg.RegisterRenderer(typeof(EldalorDocConnection), new SymbolicConnectionFormatter(context));
        tg.RegisterRenderer(typeof(EldalorDocHeader), new HeaderRenderer(context));
        tg.RegisterRenderer(typeof(EldalorDocFooter), new FooterRenderer(context));
        tg.RegisterRenderer(typeof(GenericRendererInfo), new PairRenderer(context));
        tg.RegisterRenderer(typeof(Pair<GenericRendererInfo, GenericRendererInfo>),
            new PairRenderer(context));
        tg.RegisterRenderer(typeof(EldalorDocTextBlock), new TextBlockFormatter(context));
        tg.RegisterRenderer(typeof(TemplateElement), new TemplateElementRenderer(context));
        tg.RegisterRenderer(typeof(LinkRendererBase.LabelledControl), new LinkRendererBase(context));
        tg.RegisterRenderer(typeof(double), new DoubleAttributeRenderer());

        // Runs last because it renders configuration constants, which requires configuration.stg
        // to be imported above.
        SetSheetSizes();
    }

    /// <summary>
    /// Each value is the rendered text of a configuration constant. A missing template renders
    /// empty and is reported, and an empty result falls back to 184.2, 19 and 16 for the first
    /// three values. The output file name and document title have no fallback and may stay empty.
    /// </summary>
    private void SetSheetSizes() {
        SetSheetName(RenderText("Sheets/Configuration/constants/pageWidth"));
        SetRowHeight(RenderText("Sheets/Configuration/constants/pageHeight"));
        SetHeaderHeight(RenderText("Sheets/Configuration/constants/marginTop"));
        SetOutputFileName(RenderText("Sheets/Configuration/constants/marginBottom"));
        SetDocumentTitle(RenderText(StringResources.GetString(48003429)));
        if (String.IsNullOrEmpty(GetSheetName())) {
            SetSheetName("184.2");
        }
        if (String.IsNullOrEmpty(GetRowHeight())) {
            SetRowHeight("19");
        }
        if (String.IsNullOrEmpty(GetHeaderHeight())) {
            SetHeaderHeight("16");
        }
    }

    private void SynchronizeTemplateGroup(DirectoryInfo pFolder, string pFilename) {
        string file = Path.Combine(pFolder.FullName, pFilename);
        tg.ImportTemplates(new TemplateGroupFile(file));
    }

    /// <summary>
    /// Imports the renderer's prefix file before registering it for pT. The prefix comes from the
    /// renderer's constructor, so it is already set when this runs.
    /// </summary>
    private void RegisterElementRenderer(DirectoryInfo pS2artFolder, System.Type pT, BaseTemplateRenderer pRenderer) {
        SynchronizeTemplateGroup(pS2artFolder, pRenderer.GetPrefix());
        tg.RegisterRenderer(pT, pRenderer);
    }

    /// <summary>
    /// Returns null when the id has no template name; throws ArgumentException when the mapping
    /// names a template that cannot be created, with any lookup exception turned into that same
    /// error.
    /// </summary>
    public Template GetTemplate(int objectTypeId) {
        Template t = null;

        if (TemplateNames.GetInstance().HasName(objectTypeId)) {
            string templatename = TemplateNames.GetInstance().GetName(objectTypeId);
            try {
                t = tg.GetInstanceOf(templatename);
            } catch {
                t = null;
            }
            if (t == null) {
                if (LOGGER.IsInfoEnabled) {
                    LOGGER.Info("GetTemplate. Template NIL: " + templatename);
                }
                throw new ArgumentException(new ConverterError(ConverterError.ERROR_TEMPLATE_NOT_FOUND_ARG0_NAME, templatename).Message);
            }
        } else {
            if (LOGGER.IsInfoEnabled) {
                LOGGER.Info("ObjectTypeId unknown: " + objectTypeId);
            }
        }
        return t;
    }

    public Template GetTemplateByName(string name) {
        // In StringTemplate 4, an unknown name gives null rather than an exception.
        return tg.GetInstanceOf(name);
    }

    /// <summary>
    /// A missing template gives an empty string and adds one error to the converter result, so
    /// callers get empty output instead of an exception.
    /// </summary>
    public string RenderText(string pTemplatename) {
        Template t = GetTemplateByName(pTemplatename);
        string result = string.Empty;
        if (t != null) {
            result = t.Render();
        } else {
            ReportMissingTemplate(pTemplatename);
        }
        return result;
    }

    public void ReportMissingTemplate(string pTemplatename) {
        LOGGER.ErrorFormat("GetTemplate. Template does not exist: {0}", pTemplatename);
        context.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_TEMPLATE_NOT_FOUND_ARG0_NAME, pTemplatename));
    }

    /// <summary>
    /// Saves the rendered template to a file with the specified filename.
    /// </summary>
    public void WriteSheet(Template pBaseTemplate, string pFileName) {
        if (LOGGER.IsInfoEnabled) {
            LOGGER.Info("Render sheet to: " + pFileName);
        }
        ErrorBuffer errorBuffer;
        int count = 0;
        errorBuffer = new ErrorBuffer();
        try {
            // Opening creates or overwrites pFileName. A bad path throws here, before count is
            // set, so the catch counts the sheet as not generated.
            StreamWriter writer = new StreamWriter(pFileName);
            count = pBaseTemplate.Write(writer, errorBuffer);

            // Rendering errors are always counted and added to Errors, whatever the log level.
            if (errorBuffer.Errors.Count > 0) {
                LOGGER.Info("Rendering error in file: " + pFileName + "\n" + errorBuffer.ToString());
                // Errors with no written output do not count as a sheet with errors.
                if (count > 0) {
                    context.GetConverterResult().GeneratedSheetsWithErrors += 1;
                }

                context.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_WRITING_SHEET_ARG0_NAME_ARG1_ERRORS, pFileName, errorBuffer.ToString()));
            }

            writer.Close();

            // The success message is logged only when there were no rendering errors, but the
            // sheet counter below still rises for any output.
            if (LOGGER.IsInfoEnabled && errorBuffer.Errors.Count == 0) {
                LOGGER.Info(pFileName + " successfully written");
            }
            if (count > 0) {
                context.GetConverterResult().GeneratedSheets += 1;
            }

        } catch (Exception e) {
            LOGGER.Error("Rendering error in file: " + pFileName, e);
            // Rendering errors collected before the exception are carried into the reported error
            // together with the exception.
            if (errorBuffer.Errors.Count > 0) {
                context.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_WRITING_SHEET_ARG0_NAME_ARG1_ERRORS, e, pFileName, errorBuffer.ToString()));
            } else {
                context.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_WRITING_SHEET_ARG0_NAME, e, pFileName));
            }
            if (count == 0) {
                context.GetConverterResult().NotGeneratedSheetsBecauseOfErrors += 1;
            }
        }
    }

    /// <summary>
    /// Font of text blocks, from the configuration constants; the project font when none is set.
    /// </summary>
    public string GetFont() {
        // If the constant is empty and there is no project, the result is an empty string.
        string font = RenderText("Sheets/Configuration/constants/font");
        if (String.IsNullOrEmpty(font) && context.GetProject() != null) {
            font = context.GetProject().Settings.Font;
        }
        return font;
    }

    /// <summary>
    /// Font size of text blocks in points, from the configuration constants; the label size when none is set.
    /// </summary>
    public string GetFontSizeInPoint() {
        string size = RenderText("Sheets/Configuration/constants/fontSize");
        if (String.IsNullOrEmpty(size)) {
            // The invariant culture keeps '.' as the decimal separator whatever the machine's
            // locale.
            size = Settings.Default_LabelFontSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        return size;
    }

    /// <summary>
    /// Path of the button backgrounds (e.g. '../Common/Generic/') from the configuration constants.
    /// </summary>
    public string GetBackgrounds() {
        // If the constant is missing, the result is empty and RenderText reports an error.
        return RenderText("Sheets/Configuration/constants/buttonPath");
    }
}
