/*
 * Turns an input project file into generated sheet files, using one shared SheetDocumentBuilder
 * that carries the schema pool, options source, counters and the accumulated ConverterResult. The
 * constructor builds the schema pool and, unless only loading is requested, loads templates and
 * renderers and creates the generator registry. Convert then optionally clears old sheet
 * directories, reads the optional process model, calls ProjectUnpacker, reads the project and
 * walks it building by building, level by level and room by room, asking the registry for one
 * generator per sheet kind. Function sheets come last, and the function types they record decide
 * which footer quick links still need a sheet. Problems found along the way are added to the
 * result's error list, and that result is what the public methods return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Vis.Lotse.SymConSchemas;
using BelviVel;
using SyvoVo.Converter.Generators;
using SyvoVo.Converter.Renderers;

namespace SyvoVo.Converter
{
    /// <summary>
    /// An instance keeps state between calls: the loaded project and the set of used function
    /// groups stay in place across repeated calls to Convert.
    /// </summary>
    public class Converter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Converter));

        #region member

        /// <summary>
        /// Keys passed to SheetGeneratorRegistry.GetGenerator; each Create or Process method asks
        /// for one key and skips its sheets without error when the registry returns null for it.
        /// </summary>
        private const int C_GENERATOR_CONVERTER_SHEET = 0;
        private const int C_GENERATOR_LEVEL_SHEET = 1;
        private const int C_GENERATOR_BUILDING_SHEET = 2;
        private const int C_GENERATOR_ROOM_SHEET = 3;
        private const int C_GENERATOR_CONTROL_GROUP_SHEET = 6;
        private const int C_GENERATOR_FUNCTION_SHEET = 7;
        private const int C_GENERATOR_LIST_SHEET = 8;
        private const int C_GENERATOR_STORE_SCENE_SHEET = 9;
        private const int C_GENERATOR_SITE_SHEET = 10;
        private const int C_GENERATOR_EMBEDDED_URL_SHEET = 11;
        private const int C_GENERATOR_FUNC_OVERVIEW_SHEET = 12;

        /// <summary>
        /// Shared context for the whole run; it is created first in the constructor, and every
        /// later step reads the result, options source, project and counters from it.
        /// </summary>
        private SheetDocumentBuilder converter_environment = null;

        private Settings settings = null;
        /// <summary>
        /// Set only by ReadProcessModel; it stays null when no process model file is configured or
        /// the load fails.
        /// </summary>
        private NameIndex process_model = null;
		/// <summary>
		/// Holds whatever the reader returned on the last LoadNavProjectFile call, which can be an
		/// object even when that read reported an exception.
		/// </summary>
		private EldalorDocProject nav_project = null;
        /// <summary>
        /// Stays null in load-only mode and when the options source did not succeed; Convert checks
        /// the same success flag before any sheet method uses it.
        /// </summary>
        private SheetGeneratorRegistry sheet_generator_factory = null;
        /// <summary>
        /// Function types and quick-link functions that already had a sheet requested; filled while
        /// creating function sheets and read afterwards by createQuickLinkTargets. It is never
        /// cleared, so entries remain for later Convert calls on the same instance.
        /// </summary>
        private HashSet<string> usedFunctionGroups = new HashSet<string>();
        /// <summary>
        /// When true, the constructor skips template loading and registry creation, and
        /// LoadNavProjectFile does not apply the project to the environment.
        /// </summary>
        private bool only_load_nav_project_and_schemas = false;

        #endregion

        #region property

        /// <summary>
        /// Null until LoadNavProjectFile has run.
        /// </summary>
        public EldalorDocProject NavProject
        {
            get { return nav_project; }
        }

        /// <summary>
        /// Delegates to the environment; the pool is attached in the constructor, so it is
        /// available in load-only mode too.
        /// </summary>
        public SymConSchemaPool SymConSchemaPool
        {
            get { return converter_environment.GetSchemaPool(); }
        }

        #endregion

        #region ctor

        /// <summary>
        /// Full conversion mode: templates, renderers and the generator registry are all prepared.
        /// </summary>
        public Converter(Settings settings)
            : this(settings, false)
        {
        }

        public Converter(Settings settings, bool onlyLoadNavProjectAndSchemas)
        {
            only_load_nav_project_and_schemas = onlyLoadNavProjectAndSchemas;
            this.settings = settings;
            // The environment and schema pool come first because RegisterRenderEngine and the
            // registry are both built on the environment. A missing mandatory schema only adds an
            // error here; construction continues.
            this.CreateConverterEnvironment();

            if (!this.only_load_nav_project_and_schemas)
            {
                this.RegisterRenderEngine();
                this.CreateSheetGeneratorFactory();
            }			
		}

        #endregion

        #region methods

        /// <summary>
        /// The &amp;&amp; chain short-circuits: GenerateSheets runs only when LoadConfiguration
        /// returns true, and the template group and renderers are loaded only when both succeed.
        /// Both checks add their problems to the shared result's error list.
        /// </summary>
        private void RegisterRenderEngine()
        {
            // The options source must be set before the calls below, because each of them fetches
            // it back through GetOptionsSource.
            converter_environment.SetOptionsSource(new SheetGenerator(converter_environment));

            if (converter_environment.GetOptionsSource().LoadConfiguration(this.settings.TemplateDirectory, this.converter_environment.GetConverterResult().Errors)
                && converter_environment.GetOptionsSource().GenerateSheets(this.settings.TemplateDirectory, this.settings.ControlTemplateDirectory, this.converter_environment.GetConverterResult().Errors))
            {
                converter_environment.GetOptionsSource().LoadTemplateGroup(this.settings.TemplateDirectory);
                converter_environment.GetOptionsSource().RegisterRenderers(this.settings.ControlTemplateDirectory);
            }
        }

        /// <summary>
        /// On failure the registry stays null; Convert checks the same GetSucceeded flag before any
        /// sheet is generated.
        /// </summary>
        private void CreateSheetGeneratorFactory()
        {
            if (converter_environment.GetOptionsSource().GetSucceeded())
            {
                sheet_generator_factory = new SheetGeneratorRegistry(converter_environment);
            }
        }

        /// <summary>
        /// Load-only path: reads the project only if ProjectUnpacker reported success, then returns
        /// the shared result. No sheets are written.
        /// </summary>
        public ConverterResult LoadNavProjectAndSchemas()
        {
            if (this.CreateProcessModel())
            {     
                 this.LoadNavProjectFile();
            }

            return this.converter_environment.GetConverterResult();
        }

        /// <summary>
        /// The returned result is the environment's single ConverterResult, so errors from the
        /// constructor (schema or template problems) appear next to errors from this run. If the
        /// options source did not succeed, nothing is read or written and the result is returned as
        /// it is.
        /// </summary>
        public ConverterResult Convert()
        {
            if (converter_environment.GetOptionsSource().GetSucceeded())
            {
                // A failed process model load only adds an error and does not stop the steps
                // below; the && also means the project file is read only after ProjectUnpacker
                // reports success.
                this.ClearOutputDirectory();	// if desired, before anything else is done

                // First step: read input files into memory for processing
                this.ReadProcessModel();

                // only proceed when ProcessModel could be read
                if (this.CreateProcessModel() && this.LoadNavProjectFile())
                {
                    // Second step: generate output files
                    this.ProcessNavProject();
                }
            }
            
            return this.converter_environment.GetConverterResult();
		}

        /// <summary>
        /// Only the sheets subdirectory below the output directory is touched, and only when
        /// ClearOutputDirectory is set and an output directory is configured; a missing sheets
        /// directory is skipped.
        /// </summary>
        private void ClearOutputDirectory()
        {
            //---------------------------------------------------------------------
            // clear output directory

            // if desired try to clean the output directory first, do not abort the process if it doesn't work

            if (this.settings.ClearOutputDirectory && this.settings.OutputDirectory != null)
            {
                string sheetOutputPath = Path.Combine(this.settings.OutputDirectory.FullName, EldalorDocRenderBase.C_DIR_OUTPUT_SHEETS);

                if (Directory.Exists(sheetOutputPath))
                {
                    this.DeleteFilesInSheetsOutputDirectory(sheetOutputPath);
                }
            }
        }

        /// <summary>
        /// Deletes each subdirectory recursively, except any whose path ends with the
        /// custom-directory name, compared case-insensitively with the invariant culture. Files
        /// lying directly in the sheets directory are left in place.
        /// </summary>
        private void DeleteFilesInSheetsOutputDirectory(string sheetsOutputDirectoryPath)
        {
            // remove sheet_* directories which contain xml files and images
            foreach (var sheet_dir in Directory.GetDirectories(sheetsOutputDirectoryPath))
            {
                // Do not delete the custom directory!
                if (!sheet_dir.EndsWith(EldalorDocRenderBase.C_DIR_OUTPUT_CUSTOM, true, System.Globalization.CultureInfo.InvariantCulture))
                {
                    try
                    {
                        Directory.Delete(sheet_dir, true);
                    }
                    catch (Exception e)
                    {
                        // A directory that cannot be deleted is only logged as a warning, and the
                        // loop goes on to the next one.
                        if (log.IsWarnEnabled)
                            log.Warn(string.Format("Directory {0} could not be deleted!", sheet_dir), e);
                    }
                }
            }
        }

        private void CreateConverterEnvironment()
        {
            converter_environment = new SheetDocumentBuilder(this.settings);

            // The environment must be assigned before this call, because
            // CheckMandatorySymConSchema adds its errors to the environment's result.
            SymConSchemaPool schemaPool = this.CreateSchemaPool();
            converter_environment.SetSchemaPool(schemaPool);
        }

        // Call method bevore LoadNavProjectFile()
        private SymConSchemaPool CreateSchemaPool()
        {
            // Enumerates schema types from the SymCon directory, applies defaults, then checks
            // that a general schema is present; the pool is returned even when that check fails.
            SymConSchemaPool schemaPool = new SymConSchemaPool();

            schemaPool.EnumerateSchemaTypes(this.settings.SymConDirectory.FullName);

            schemaPool.ConfigureDefaults();

            CheckMandatorySymConSchema(schemaPool);

            return schemaPool;
        }

        /// <summary>
        /// Acts only when the pool holds no general schema, and then adds exactly one error: a
        /// validation error with file, line and column; an XML parse error with file; or a
        /// schema-not-found error naming the default schema path. The type checks use GetType()
        /// equality, so a subclass of either exception type ends up in the schema-not-found case.
        /// </summary>
        private void CheckMandatorySymConSchema(SymConSchemaPool schemaPool)
        {
            IList<SymConSchema> ss = schemaPool.GetSchemas(SymConSchemaPool.e_GeneralSchema);
            if (ss.Count == 0)
            {
                // print error against which symcon schemas we have tested...
                bool custom_error = false;

                log.ErrorFormat(StringResources.GetString(47989024), this.settings.SymConDirectory.FullName);
                if (schemaPool.ReaderException != null)
                {
                    if (schemaPool.ReaderException.GetType() == typeof(XmlSchemaValidationException))
                    {
                        XmlSchemaValidationException vex = (XmlSchemaValidationException)schemaPool.ReaderException;

                        converter_environment.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_XML_SCHEMA_VALIDATION_ARG0_FILENAME_ARG1_LINE_ARG2_COLUMN, 
                            schemaPool.ReaderException, 
                                new string[] { vex.SourceUri,vex.LineNumber.ToString(),vex.LinePosition.ToString() }));
                    }
                    else if (schemaPool.ReaderException.GetType() == typeof(XmlException))
                    {
                        XmlException vex = (XmlException)schemaPool.ReaderException;

                        converter_environment.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_XML_PARSE_ARG0_FILENAME,
                            schemaPool.ReaderException,
                                new string[] { vex.SourceUri }));
                    }
                    else
                    {
                        custom_error = true;
                    }
                }
                else
                {
                    custom_error = true;
                }
                
                // The not-found error covers both a reader exception of another type and no reader
                // exception at all; in the latter case a null exception is attached to the error.
                if (custom_error)
                {
                    converter_environment.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_SYMBOLIC_CONNECTION_SCHEMA_NOT_FOUND_ARG0_FILENAME,
                            schemaPool.ReaderException,
                                new string[] { Path.Combine( this.settings.SymConDirectory.FullName, SymConSchemaPool.s_DefaultSchema ) }));
                }

            }
        }

        /// <summary>
        /// Passes the shared error list so that unpacking problems land in the same result; the
        /// returned boolean decides whether the project file is read at all.
        /// </summary>
        private bool CreateProcessModel()
        {
            return ProjectUnpacker.UnpackInputFile(settings, converter_environment.GetConverterResult().Errors);
        }

        /// <summary>
        /// Reads the project file against the configured input schema. Success needs both a
        /// non-null project and no reader exception; otherwise an error naming the input file is
        /// added and false is returned, which stops Convert before any sheet is generated.
        /// </summary>
        private bool LoadNavProjectFile()
        {
            bool success = false;
            if (log.IsInfoEnabled)
                log.Info("Starting reading Lotse project-file: " + settings.InputFile.FullName + " ...");

            EldalorDocXmlReader reader = new EldalorDocXmlReader(this.settings.InputSchemaPath.FullName, settings.InputFile.FullName);

            nav_project = reader.ReadDocument();

            if (nav_project != null && reader.ReadException == null)
            {
                // The project's author goes to SetEscapedTitle and its creation date to
                // SetInfoText.
                converter_environment.SetEscapedTitle(nav_project.Info.Author);
                converter_environment.SetInfoText(nav_project.Info.CreationDate);

                // In load-only mode the project is kept in nav_project but is not handed to the
                // environment.
                if (!this.only_load_nav_project_and_schemas)
                {
                    converter_environment.ApplyProject(nav_project);
                }

                if (log.IsInfoEnabled)
                    log.Info(settings.InputFile.FullName + " could be read...");  

                // Naming is enabled only when the project has more than one child: one building
                // gives false, three give true. With ForceGenerateBuildingListSheet set, the
                // setting keeps its current value. Through CheckForCreateConverterInfoSheet this
                // flag decides whether the converter info sheet is created.
                if (!this.settings.ForceGenerateBuildingListSheet)
                {
                    this.settings.SetNamingEnabled(nav_project.Children.Count > 1);
                }

                success = true;
            }
            else
            {
                log.Error("Starting reading Lotse project-file: " + settings.InputFile.FullName + StringResources.GetString(47989242));

                converter_environment.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_COULD_NOT_READ_LOTSE_PROJECT_ARG0_FILENAME,
                    reader.ReadException,
                        new string[] { settings.InputFile.FullName }) );
            }

            return success;
        }

        /// <summary>
        /// Optional step: with no ProcessModelFile nothing happens. The loaded model is handed to
        /// the environment even when it is null, and a failed load adds an error carrying the
        /// loader's last error.
        /// </summary>
        private void ReadProcessModel()
        {
            if (this.settings.ProcessModelFile != null)
            {
                XmlRegistryLoader pReader = new XmlRegistryLoader(this.settings.ProcessModelFile.FullName);

                process_model = pReader.Load();
                this.converter_environment.SetContentSource(process_model);

                if (process_model == null)
                {
                    this.converter_environment.GetConverterResult().Errors.Add(new ConverterError(ConverterError.ERROR_PROCESS_MODEL_NOT_FOUND_ARG0_FILENAME,
                        pReader.GetLastError(),
                            new string[] { this.settings.ProcessModelFile.FullName }));
                }
            }
        }

        /// <summary>
        /// Sheets are generated in a fixed order: converter info sheet, level sheets, building
        /// sheets, control groups, room sheets, and finally function sheets with their quick links.
        /// The counters in the environment are reset inside each step, so the steps do not depend
        /// on each other's counter values.
        /// </summary>
        private void ProcessNavProject()
        {	
            if (CheckForCreateConverterInfoSheet())
            {
                this.CreateConverterInfoSheet();
            }

            if (this.settings.GenerateLevelSheets)
            {
                this.CreateLevelSheets();
            }

            this.CreateBuildingSheets();

            if (this.settings.GenerateControlGroups)
            {
                this.CreateControlGroups();
            }

            // it is aggregated so it needs to be done after createion of all control groups
            this.CreateRoomControlSheets();
            this.CreateSymbolicConnections();
        }

        /// <summary>
        /// Returns the naming flag set in LoadNavProjectFile, so the info sheet exists only for
        /// projects with several buildings unless building lists are forced.
        /// </summary>
        private bool CheckForCreateConverterInfoSheet()
        {
            return settings.GetNamingEnabled();
        }

        private void CreateConverterInfoSheet()
        {
            ISheetGenerator converter_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_CONVERTER_SHEET);

            if (converter_generator == null)
                return;

            converter_generator.Generate(this.settings.OutputDirectory, nav_project);
        }

        /// <summary>
        /// The page counter is reset to 0 and increased after each building, so the generator sees
        /// 0 for the first building, 1 for the second, and so on.
        /// </summary>
        private void CreateLevelSheets()
        {
            ISheetGenerator level_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_LEVEL_SHEET);

            if (level_generator == null)
                return;

            converter_environment.SetPageCounter(0);

            // The foreach casts each child, so every child of the project must be a
            // EldalorDocBuilding; the same holds for levels and rooms in the loops below.
            foreach (EldalorDocBuilding building in nav_project.Children)
            {
                level_generator.Generate(this.settings.OutputDirectory, nav_project, building, this.CheckForCreateConverterInfoSheet());

                converter_environment.SetPageCounter(converter_environment.GetPageCounter() + 1);
            }
        }

        /// <summary>
        /// Two modes, chosen by GenerateLevelSheets. With level sheets there is one sheet per
        /// level, and the level counter restarts at 0 for each building, so a building with 3
        /// levels gives 0, 1, 2. Without level sheets there is one sheet per building, and only in
        /// that mode does the room counter advance, once per building.
        /// </summary>
        private void CreateBuildingSheets()
        {
            ISheetGenerator building_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_BUILDING_SHEET);

            if (building_generator == null)
                return;

            converter_environment.SetRoomCounter(0);
            bool create_kinds = this.settings.GenerateLevelSheets;

            foreach (EldalorDocBuilding building in nav_project.Children)
            {
				
				if (create_kinds)
                {
                    converter_environment.SetLevelCounter(0);
                    
					foreach (EldalorDocLevel level in building.Children)
                    {
                        building_generator.Generate(this.settings.OutputDirectory, building, level);

                        converter_environment.SetLevelCounter(converter_environment.GetLevelCounter() + 1);
                    }
                }
                else
                {
                    building_generator.Generate(this.settings.OutputDirectory, nav_project, building, this.CheckForCreateConverterInfoSheet());

                    converter_environment.SetRoomCounter(converter_environment.GetRoomCounter() + 1);
                }
            }
        }
        
        /// <summary>
        /// One generate call per room. The control group counter restarts at 0 for each level and
        /// counts its rooms, so a level with 4 rooms gives 0 to 3. GenerateLevelSheets is passed
        /// through as the last argument.
        /// </summary>
        private void CreateControlGroups()
        {
            ISheetGenerator room_generator = this.sheet_generator_factory.GetGenerator(C_GENERATOR_CONTROL_GROUP_SHEET);

            if (room_generator == null)
                return;

            bool create_kinds = this.settings.GenerateLevelSheets;

            foreach (EldalorDocBuilding building in nav_project.Children)
            {
                foreach (EldalorDocLevel level in building.Children)
                {
                    converter_environment.SetControlGroupCounter(0);

                    foreach (EldalorDocRoom room in level.Children)
                    {
                        room_generator.Generate(this.settings.OutputDirectory, building, level, room, create_kinds);
                        
                        converter_environment.SetControlGroupCounter(converter_environment.GetControlGroupCounter() + 1);
                    }
                }
            }
        }

        /// <summary>
        /// The button counter restarts at 0 for each building and, with level sheets, again for
        /// each level. For two levels of 3 rooms, it runs 0 to 5 across the building without level
        /// sheets, and 0, 1, 2 per level with them.
        /// </summary>
        private void CreateRoomControlSheets()
        {
            ISheetGenerator generator = sheet_generator_factory.GetGenerator(C_GENERATOR_ROOM_SHEET);

            if (generator == null)
                return;

            bool create_kinds = this.settings.GenerateLevelSheets;

            foreach (EldalorDocBuilding building in nav_project.Children)
            {
                converter_environment.SetButtonCounter(0);

                foreach (EldalorDocLevel level in building.Children)
                {
                    if (this.settings.GenerateLevelSheets)
                    {
                        converter_environment.SetButtonCounter(0);
                    }

                    foreach (EldalorDocRoom room in level.Children)
                    {
                        // When control groups are generated and the options source supports a
                        // control group list, one sheet is made per control group of the room. The
                        // foreach cast requires every child to be an EldalorDocControlGroup, and
                        // continue skips the counter increment below, so in this mode the counter
                        // does not advance.
                        if (this.settings.GenerateControlGroups && converter_environment.GetOptionsSource().GetSettings().SupportsOption_GenerateControlGroupList)
                        {
                            foreach (EldalorDocControlGroup group in room.Children)
                            {
                                generator.Generate(this.settings.OutputDirectory, building, level, room, group, create_kinds);
                            }
                            continue;
                        }

                        // Otherwise one sheet per room, with a null group.
                        generator.Generate(this.settings.OutputDirectory, building, level, room, null, create_kinds);

                        converter_environment.SetButtonCounter(converter_environment.GetButtonCounter() + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the sheet kind from each function's type: saved scene, chart, sensor, logic,
        /// weather, then the status, central and embedded-URL site prefixes, with every other type
        /// sent to the function generator itself. A type is recorded in usedFunctionGroups only
        /// when its sheet was requested, so a sensor function without matching labels, or a
        /// prefixed type without a matching site, stays unrecorded.
        /// </summary>
        private void CreateSymbolicConnections()
        {
            ISheetGenerator generator = sheet_generator_factory.GetGenerator(C_GENERATOR_FUNCTION_SHEET);

            if (generator == null)
                return;

            // Children that are not EldalorDocFunction are skipped. The generator's overwrite flag
            // is set to true before the type dispatch, and only the generic branch at the end
            // resets it to false.
            EldalorDocFunctions functions = this.converter_environment.GetProject().SheetConfiguartion.Functions;
            for (int f = 0; f < functions.Children.Count; f++)
            {
                EldalorDocFunction function = functions.Children[f] as EldalorDocFunction;
                if (function != null)
                {
                    generator.OverwriteExistingSheet = true;

                    if (function.Type == EldalorDocConnection.C_TAG_CONNECTION_TYPE_CALLSEVEDSCENE)
                    {
                        this.CreateListSheet(
                            function,
                            this.converter_environment.GetProject().TimeSwitches.Children, false);
                        this.usedFunctionGroups.Add(function.Type);
                    }
                    else if (function.Type == EldalorDocConnection.C_TAG_CONNECTION_TYPE_CHART)
                    {
                        this.CreateListSheet(
                            function,
                            this.converter_environment.GetProject().Charts.Children, false);
                        this.usedFunctionGroups.Add(function.Type);
                    }
                    else if (function.Type == EldalorDocConnection.C_TAG_CONNECTION_TYPE_SENSOR)
                    {
                        // Sensor lists use labels built from functions whose type starts with
                        // C_DIM_PRE; with none, no sheet is requested.
                        List<EldalorDocBase> sensor = CollectFunctionLabels(this.converter_environment.GetProject());
                        if (sensor.Count > 0)
                        {
                            this.CreateListSheet(
                                function,
                                sensor, false);
                            this.usedFunctionGroups.Add(function.Type);
                        }
                    }
                    else if (function.Type == EldalorDocConnection.C_TAG_CONNECTION_TYPE_LOGIC)
                    {
                        // The dialog and connection pairs are built before CreateStoreDialog asks
                        // for its generator, so they are collected even when no store scene
                        // generator is registered.
                        this.CreateStoreDialog(
                            function,
                            this.CollectStoreScenes());
                        this.usedFunctionGroups.Add(function.Type);
                    }
                    else if (function.Type == EldalorDocConnection.C_TAG_CONNECTION_TYPE_WEATHER)
                    {
                        this.ProcessWeather(
                            function,
                            this.converter_environment.GetProject().WeatherValues.Children);
                        this.usedFunctionGroups.Add(function.Type);
                    }
                    else if (function.Type.StartsWith(EldalorDocConnection.C_TAG_CONNECTION_TYPE_SITE_PREFIX))
                    {
                        // Status and central sites are looked up by the full function type and
                        // rendered through the same site generator as weather values; a site that
                        // cannot be found produces no sheet.
                        EldalorDocStatusSite status_site = this.converter_environment.GetProject().StatusSites.GetSiteByFunctionName(function.Type);

                        if (status_site != null)
                        {
                            this.ProcessWeather(
                                function,
                                status_site.Children);
                            this.usedFunctionGroups.Add(function.Type);
                        }
                    }
                    else if (function.Type.StartsWith(EldalorDocConnection.C_TAG_CONNECTION_CENTRAL_SITE_PREFIX))
                    {
                        EldalorDocCentralSite central_site = this.converter_environment.GetProject().CentralSites.GetSiteByFunctionName(function.Type);

                        if (central_site != null)
                        {
                            this.ProcessWeather(
                                function,
                                central_site.Children);
                            this.usedFunctionGroups.Add(function.Type);
                        }
                    }
                    else if (function.Type.StartsWith(EldalorDocConnection.C_TAG_CONNECTION_EMBEDDED_URL_SITE_PREFIX))
                    { 
                        // Embedded URL sites go to their own generator through ProcessURLs rather
                        // than to the site generator.
                        EldalorDocEmbeddedUrlSite embedded_url_site = this.converter_environment.GetProject().EmbeddedUrlSites.GetSiteByFunctionName(function.Type);

                        if (embedded_url_site != null)
                        {
                            this.ProcessURLs(
                                function,
                                embedded_url_site.Children);
                            this.usedFunctionGroups.Add(function.Type);
                        }
                    }
                    else
                    {
                        // The generic branch is the only one that writes through this function
                        // generator directly, and it does so without overwriting.
                        generator.OverwriteExistingSheet = false;
                        generator.Generate(this.settings.OutputDirectory, function);

                        this.usedFunctionGroups.Add(function.Type);
                    }
                }
            }

            // Create Quicklinks from other control and status page and other functions
            EldalorDocQuickLinks left_quick_links = this.converter_environment.GetProject().SheetConfiguartion.Footer.LeftQuickLinks;
            // These run after the loop because createQuickLinkTargets reads usedFunctionGroups.
            // Left, center and right are handled in that order, so an overview link whose function
            // was already taken by an earlier group, or by a function sheet, is skipped.
            EldalorDocQuickLinks center_quick_links = this.converter_environment.GetProject().SheetConfiguartion.Footer.CenterQuickLinks;
            EldalorDocQuickLinks right_quick_links = this.converter_environment.GetProject().SheetConfiguartion.Footer.RightQuickLinks;

            // The function sheet generator is passed in, so quick-link targets are written by the
            // same generator as the generic function sheets.
            this.createQuickLinkTargets(generator, left_quick_links);
            this.createQuickLinkTargets(generator, center_quick_links);
            this.createQuickLinkTargets(generator, right_quick_links);

            EldalorDocFavourites favsList = this.converter_environment.GetProject().SheetConfiguartion.Favourites;
            // The favourites list needs the option and at least one entry; it is the only list
            // sheet created with isFavourites true.
            if (this.converter_environment.GetOptionsSource().GetSettings().GenerateFavSheet && favsList.Children.Count > 0)
            {
                CreateListSheet(favsList, favsList.Children, true);
            }

            // The overview needs the option and at least one child in the functions container,
            // counting children of any type.
            if (this.converter_environment.GetOptionsSource().GetSettings().GenerateFuncOverviewSheet && functions.Children.Count > 0)
            {
                CreateFuncOverview();
            }
        }

        /// <summary>
        /// Reads the project passed in, not the field. The foreach cast requires every child to be
        /// a EldalorDocFunction. Only functions whose type starts with C_DIM_PRE become labelled
        /// entries.
        /// </summary>
        internal List<EldalorDocBase> CollectFunctionLabels(EldalorDocProject nav_project)
        {
            // Each matching function becomes a LabelledControl built from its name, its
            // environment label, its sheet name, its font and its label font size.
            List<EldalorDocBase> favs = new List<EldalorDocBase>();

            foreach (EldalorDocFunction st_device in nav_project.SheetConfiguartion.Functions.Children)
            {
                if (st_device.Type.StartsWith(EldalorDocFunction.C_DIM_PRE))
                {
                    LinkRendererBase.LabelledControl favorite = new LinkRendererBase.LabelledControl(st_device.Name,
                        this.converter_environment.GetLabel(st_device), this.converter_environment.GetSheetName(st_device),
                        st_device.Font, st_device.LabelFontSize);

                    favs.Add(favorite);
                }
            }

            return favs;
        }

        /// <summary>
        /// Builds one pair per store scene: the dialog entry first, then the connection entry.
        /// Children that are not EldalorDocStoreScene are skipped. Each object array alternates key
        /// and value.
        /// </summary>
        private IList<Pair<GenericRendererInfo, GenericRendererInfo>> CollectStoreScenes()
        {
            IList<Pair<GenericRendererInfo, GenericRendererInfo>> store_scenes = new List<Pair<GenericRendererInfo, GenericRendererInfo>>();
            GenericRendererInfo store_dialog_entry;
            GenericRendererInfo store_connection_entry;

            object[] org_dialog_input;
            object[] org_connection_input;

            foreach (EldalorDocBase store_scene in this.converter_environment.GetProject().StoreScenes.Children)
            {
                EldalorDocStoreScene ssc = store_scene as EldalorDocStoreScene;

                if (ssc != null)
                {
                    // The label serves as the dialog file name. The connection file name is the
                    // prefix followed by the label without its first character, so a label "s12"
                    // gives the prefix plus "12"; the label therefore needs at least one
                    // character.
                    string file_name = converter_environment.GetLabel(ssc);

                    // Key and value order: file name, sheet output text, name, font, label font
                    // size, connection. The connection is null when
                    // getConnectionInfoForEldalorDocStoreScene finds nothing.
                    org_dialog_input = new object[] {
                                        EldalorDocRenderBase.C_KEY_FILENAME,
                                        file_name, 
                                        EldalorDocRenderBase.C_KEY_SHEET_OUTPUT,
                                        converter_environment.GetOptionsSource().RenderText(StringResources.GetString(47988762)),
                                       
                                        EldalorDocBase.C_TAG_NAME,
                                        ssc.Name,
                                        EldalorDocControl.C_TAG_FONT,
                                        ssc.Font,
                                        EldalorDocControl.C_TAG_LABEL_FONT_SIZE,
                                        ssc.LabelFontSize,
                                        EldalorDocControl.C_TAG_CONNECTION,
                                        this.getConnectionInfoForEldalorDocStoreScene(ssc.ConnectionName)}
                                       ;

                    store_dialog_entry = new GenericRendererInfo(file_name, EldalorDocRenderBase.C_KEY_MODEL_SETSCENE,org_dialog_input);

                    file_name = EldalorDocStoreScene.C_PREFIX_STORE_CONNECTION_FILENAME + converter_environment.GetLabel(store_scene).Substring(1);

                    // The connection entry wraps the scene's connection name directly, not the
                    // connection resolved for the dialog.
                    org_connection_input = new object[] { 
                        EldalorDocRenderBase.C_KEY_FILENAME,
                        file_name, 
                        EldalorDocControl.C_TAG_CONNECTION,
                        new EldalorDocConnection(ssc.ConnectionName, null)}  
                        ;

                    store_connection_entry = new GenericRendererInfo(file_name, EldalorDocRenderBase.C_KEY_CONNECTION_STORESCENE, org_connection_input);

                    // The dialog entry is first and the connection entry second, the order the
                    // store scene generator receives them in.
                    Pair<GenericRendererInfo, GenericRendererInfo> set_triple = new Pair<GenericRendererInfo, GenericRendererInfo>(store_dialog_entry, store_connection_entry);

                    store_scenes.Add(set_triple);
                }
            }

            return store_scenes;
        }

        /// <summary>
        /// Resolves what the store dialog should send for a connection name. It returns null when
        /// the configuration has no connections, or when nothing matches below.
        /// </summary>
        private EldalorDocConnection getConnectionInfoForEldalorDocStoreScene(string connectionName)
        {
            EldalorDocConnection ret_val = null;

            // The configuration is dereferenced without a null check, so one must exist for every
            // connection name passed in.
            EldalorDocGenericConnectionChannelConf conf = this.converter_environment.GetProject().StoreSceneConfigurations.GetGenericConnectionChannelConfByConnectionName(connectionName);

            if (conf.Connections != null)
            {
                if (conf.Connections.UsesDirectConnections())
                {
                    EldalorDocKnxGaConnection direct_connection;

                    // The foreach cast requires every child to be an EldalorDocKnxGaConnection.
                    // Each output-attribute child is copied with its main, middle and sub group
                    // and the attribute changed to E_BUTTON_SET_BIT_VALUE; if several children
                    // match, the last one is returned.
                    foreach (EldalorDocKnxGaConnection direct_knx_connection in conf.Connections.Children)
                    {
                        if (direct_knx_connection.ConnectionAttribute == EldalorDocKnxGaConnection.C_CONNECTION_ATTRIBUTE_KNX_VALUE_OUTPUT)
                        {
                            direct_connection = new EldalorDocKnxGaConnection();

                            direct_connection.MainGroup = direct_knx_connection.MainGroup;
                            direct_connection.MiddleGroup = direct_knx_connection.MiddleGroup;
                            direct_connection.SubGroup = direct_knx_connection.SubGroup;
                            direct_connection.ConnectionAttribute = EldalorDocKnxGaConnection.C_CONNECTION_ATTRIBUTE_KNX_E_BUTTON_SET_BIT_VALUE;

                            ret_val = direct_connection;
                        }
                    }
                }
                else
                {
                    // Without direct connections, the symbolic connection id for scene activation
                    // is wrapped in a new connection, or null is returned when there is none.
                    string symconnectionID = EldalorDocStoreScene._GetSymConForStoreSceneActivation(connectionName);

                    if (symconnectionID != null)
                    {
                        ret_val = new EldalorDocConnection(symconnectionID, null);
                    }
                }
            }

            return ret_val;
        }

        /// <summary>
        /// Shared by the scene, chart and sensor function lists and by the favourites sheet;
        /// isFavourites is passed through to the generator unchanged.
        /// </summary>
        private void CreateListSheet(EldalorDocContainer container, List<EldalorDocBase> entries, bool isFavourites)
        {
            ISheetGenerator list_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_LIST_SHEET);

            if (list_generator == null)
                return;

            list_generator.Generate(this.settings.OutputDirectory, container, entries, isFavourites);
        }

        /// <summary>
        /// The overview generator receives only the output directory and no project data.
        /// </summary>
        private void CreateFuncOverview()
        {
            ISheetGenerator func_overview_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_FUNC_OVERVIEW_SHEET);

            if (func_overview_generator == null)
                return;

            func_overview_generator.Generate(this.settings.OutputDirectory);
        }

        /// <summary>
        /// Hands the function container and its URL entries to the embedded URL generator, always
        /// passing false as the last argument.
        /// </summary>
        private void ProcessURLs(EldalorDocContainer function, List<EldalorDocBase> urls)
        {
            ISheetGenerator embedded_url_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_EMBEDDED_URL_SHEET);

            if (embedded_url_generator == null)
                return;

            embedded_url_generator.Generate(this.settings.OutputDirectory, function, urls, false);
        }

        /// <summary>
        /// Calls GenerateForFunc rather than Generate, passing the function together with its
        /// dialog and connection pairs.
        /// </summary>
        private void CreateStoreDialog(EldalorDocContainer store_scene, IList<Pair<GenericRendererInfo, GenericRendererInfo>> store_dialog_info)
        {
            ISheetGenerator setvalue_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_STORE_SCENE_SHEET);

            if (setvalue_generator == null)
                return;

            setvalue_generator.GenerateForFunc(this.settings.OutputDirectory, store_scene, store_dialog_info);   // pass associated room/func, generate store dialog xmls
        }

        /// <summary>
        /// Used for weather values and for the children of status and central sites alike, always
        /// passing false as the last argument.
        /// </summary>
        private void ProcessWeather(EldalorDocContainer function, List<EldalorDocBase> weather)
        {
            ISheetGenerator site_generator = sheet_generator_factory.GetGenerator(C_GENERATOR_SITE_SHEET);

            if (site_generator == null)
                return;

            site_generator.Generate(this.settings.OutputDirectory, function, weather, false);
        }
        
        /// <summary>
        /// Children that are not EldalorDocQuickLink are skipped. Control-page links are always
        /// generated without overwriting.
        /// </summary>
        private void createQuickLinkTargets(ISheetGenerator generator, EldalorDocQuickLinks quick_links)
        {
            for (int i = 0; i < quick_links.Children.Count; i++)
            {
                EldalorDocQuickLink quick_link = quick_links.Children[i] as EldalorDocQuickLink;
                // Control-page links are generated on every call, whether or not their target was
                // generated before.
                if (quick_link != null && quick_link.Type == ControlSheetGenerator.C_CONTROL_PAGE)
                {
                    generator.OverwriteExistingSheet = false;
                    generator.Generate(this.settings.OutputDirectory, quick_link);
                }
                else if (quick_link != null && quick_link.Type == FuncOverviewGenerator.C_FuncOverview_PAGE && !this.usedFunctionGroups.Contains(quick_link.Function))
                {
                    // Reached only for function overview links whose function has not yet been
                    // recorded; the overwrite flag depends on the link's type.
                    if (quick_link.Type == EldalorDocConnection.C_TAG_CONNECTION_TYPE_CALLSEVEDSCENE
                        || quick_link.Type == EldalorDocConnection.C_TAG_CONNECTION_TYPE_CHART)
                    {
                        generator.OverwriteExistingSheet = true;
                    }
                    else
                    {
                        generator.OverwriteExistingSheet = false;
                    }

                    // Recording the function before generating means that a later link to the same
                    // function, in this group or in a later footer group, is skipped.
                    this.usedFunctionGroups.Add(quick_link.Function);
                    generator.Generate(this.settings.OutputDirectory, quick_link);
                }
            }
        }

        #endregion
	}
}
