/*
 * Runs the console gateway process. Main takes the configuration file path from the command line
 * and runs a fixed startup chain: logging and app settings, the service provider, the gateway
 * configuration with database and value store, then the web socket server, monitors, uploader,
 * updater, registration and pollers. Each component lives in a static field that the accessors
 * expose to the rest of the program, and several accessors create their instance on first use.
 * Order matters, because later steps read the settings, database rows and cached values filled by
 * earlier ones. ScheduleRestart stops the services and reruns the same chain on a background task,
 * and a native console handler stops services on close or shutdown.
 */
using Gateway.Models.DB;
using log4net;
using log4net.Config;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class GatewayHost
{
    #region Private Delegates
    /// <summary>
    /// Callback signature passed to the native console API; returning true tells the console that
    /// the event was handled.
    /// </summary>
    private delegate bool ConsoleCtrlHandler(ConsoleCtrlEvent type);
    #endregion

    #region Private Enums
    /// <summary>
    /// The values are the event codes that the native console passes to the handler, which is why 3
    /// and 4 are not present.
    /// </summary>
    private enum ConsoleCtrlEvent : int
    {
        CTRL_C_EVENT = 0,
        CTRL_BREAK_EVENT = 1,
        CTRL_CLOSE_EVENT = 2,
        CTRL_LOGOFF_EVENT = 5,
        CTRL_SHUTDOWN_EVENT = 6
    }
    #endregion

    #region  Private Fields
    /// <summary>
    /// Holding the delegate in a static field keeps it reachable, so the garbage collector cannot
    /// reclaim it while native code still holds it.
    /// </summary>
    private static ConsoleCtrlHandler consoleCtrlHandler;
    private static bool isClosing = false;
    /// <summary>
    /// Configuration file path taken from the command line; it stays empty until Main finds the
    /// switch in args.
    /// </summary>
    private static string CONFIGFILE = String.Empty;

    private static PollerRegistry pollerRegistry;
    private static ConfigurationLoader configurationLoader;
    private static AutarkyQualityCsvReader qualityCsvReader;
    private static IConfiguration Configuration;
    private static PeriodicUploader periodicUploader;
    private static GatewayConfiguration settings;
    private static ServiceProvider serviceProvider;
    private static List<DateColorRange> qualityRecords;
    private static DatapointCache valueStore;
    private static DatapointMonitor dataCollector;
    private static DailyTotalsResetter workerService;
    private static SelfSufficiencyUpdater syncWorker;
    private static GatewayDataService datapointRepository;
    private static WebSocketGateway ws;
    private static RegistrationService registrationService;

    /// <summary>
    /// True while a restart from ScheduleRestart is pending or running; it blocks further restarts
    /// until StartLocalSenecWebTask clears it.
    /// </summary>
    private static bool dataLoading = false;

    private static readonly string Version = ":::SenecGateway 2.x.x, (C) ExampleAuthor 2018-2019:::";
    #endregion

    #region Native Methods
    /// <summary>
    /// Adds or removes a console control handler through the Windows kernel library, so this only
    /// works on Windows.
    /// </summary>
    [DllImport("Kernel32")]
    private static extern bool SetConsoleCtrlHandler(ConsoleCtrlHandler handler, bool add);
    #endregion

    #region Public Accessors
    internal static GatewayConfiguration GetSettings()
    {
        return settings;
    }

    private static void SetSettings(GatewayConfiguration value)
    {
        settings = value;
    }

    internal static ServiceProvider GetServiceProvider()
    {
        return serviceProvider;
    }

    private static void SetServiceProvider(ServiceProvider value)
    {
        serviceProvider = value;
    }

    internal static List<DateColorRange> GetQualityRecords()
    {
        return qualityRecords;
    }

    private static void SetQualityRecords(List<DateColorRange> value)
    {
        qualityRecords = value;
    }

    /// <summary>
    /// Created on first use. createAndRegisterDBDatapoints, LoadCachedValues and ApiClient all
    /// reach the cache through this accessor, so they share one instance.
    /// </summary>
    internal static DatapointCache GetValueStore()
    {
        if (valueStore == null)
        {
            valueStore = new DatapointCache();
        }
        return valueStore;
    }

    internal static DatapointMonitor GetDataCollector()
    {
        // Falls back to a 30000 interval when no monitor exists yet; SetExportManager overwrites
        // the field with its own instance on each startup.
        dataCollector = dataCollector ?? new DatapointMonitor(30000);
        return dataCollector;
    }

    internal static DailyTotalsResetter GetWorkerService()
    {
        workerService = workerService ?? new DailyTotalsResetter();
        return workerService;
    }

    internal static SelfSufficiencyUpdater GetSyncWorker()
    {
        // Created with a 30000 interval on first use; SetTimeManager replaces it with a new
        // instance on each startup.
        syncWorker = syncWorker ?? new SelfSufficiencyUpdater(30000);
        return syncWorker;
    }

    internal static GatewayDataService GetDatapointRepository()
    {
        if (datapointRepository == null)
        {
            datapointRepository = new GatewayDataService();
        }
        return datapointRepository;
    }

    /// <summary>
    /// Unlike the other accessors, this one creates nothing and returns null until SetWebServer has
    /// run.
    /// </summary>
    internal static WebSocketGateway GetHttpServer()
    {
        return ws;
    }

    internal static RegistrationService GetCloudSync()
    {
        registrationService = registrationService ?? new RegistrationService();
        return registrationService;
    }
    #endregion

    #region Private Methods

    // Main
    private static void Main(string[] args)
    {
        // Sets a first title; it is set again with the configuration path once the arguments have
        // been parsed.
        Console.Title = "SenecGateway Version: " + Version;
        Console.WriteLine("Build 2::::::");

        // Datum und Uhrzeit nach formatierung aus FormatCultureInfo anzeigen lassen
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("de-DE");

        //Gateway beenden Event annhmen
        consoleCtrlHandler += new ConsoleCtrlHandler(ConsoleCtrlCheck);
        // Registering the handler lets a console close or a system shutdown run Shutdown before
        // the process exits.
        SetConsoleCtrlHandler(consoleCtrlHandler, true);

        // Benutzer muss per Parameter die Konfigurationsdatei angeben
        if (args.Length == 0)
        {
            // With no arguments there is no configuration path, so the process waits for a key and
            // exits with code -1.
            Console.WriteLine("Der SENEC Gateway-Dienst benoetigt eine Konfigurationsdatei");
            Console.WriteLine("Zum Beenden bitte beliebige Taste druecken");
            Console.ReadKey();
            Environment.Exit(-1);
            return;
        }
        else
        {
            // Every argument is compared with the config switch, and the argument after a match
            // becomes CONFIGFILE. If the switch appears twice, the later value wins; for example,
            // args {switch, "a.json", switch, "b.json"} leave "b.json".
            for (int i = 0; i < args.Length; i++)
            {
                // Pruefen ob Parameter der Startparameter fuer die Konfigurationsdatei ist
                if (args[i].ToString() == ResourceStrings.GetString(297072389))
                {
                    CONFIGFILE = args[i + 1].ToString();
                }
            }
        }

        // Update Console Title 
        Console.Title = "SenecGateway Version: " + Version + " CONFIGFILE = " + CONFIGFILE + ResourceStrings.GetString(297072494);
        // loadEnvironment must fill Configuration before CreateServices and SetConfigFile read it.
        // SetConfigFile sets the settings, value store GUIDs and database rows that every later
        // step uses, and LoadCachedValues needs the datapoints that SetDataBase created.
        loadEnvironment();
        CreateServices();
        SetConfigFile();
        LoadQualityRecords();
        SetWebServer();
        SetExportManager();
        LoadCachedValues();
        SetUploader();
        SetTimeManager();
        SetRegistrationManager();
        StartPollers();
        SolarTelemetry.Log<GatewayHost>("Starting data processing", LogLevel.Information, null, null, null, null);

        // Keeps the main thread alive; keys are read and thrown away, so the process ends only
        // through the console handler or Environment.Exit.
        while (true)
        {
            Console.ReadKey();
        }
    }

    private static void loadEnvironment()
    {
        try
        {
            // The directory of the configuration file is stored as a log4net global property
            // before the XML log configuration is loaded, so the property is already set when that
            // configuration is applied.
            string logDirectory = Path.GetDirectoryName(CONFIGFILE);
            GlobalContext.Properties[ResourceStrings.GetString(297072568)] = logDirectory;
            XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()), new FileInfo(ResourceStrings.GetString(297072558)));
            // App settings come from a JSON file in the application base directory, not in the
            // configuration file's directory.
            Configuration = new ConfigurationBuilder().SetBasePath(GetBaseDirectory()).AddJsonFile(ResourceStrings.GetString(297072529)).Build();
        }
        catch (Exception ex)
        {
            // Failures are only printed. Configuration may then stay null, and GetConfigValue
            // later logs an error and returns null for every key.
            Console.WriteLine(ex.Message);
        }
    }

    private static void CreateServices()
    {
        var serviceCollection = new ServiceCollection();
        SetConfiguration(serviceCollection);
        SetServiceProvider(serviceCollection.BuildServiceProvider());
    }

    private static void SetConfiguration(Microsoft.Extensions.DependencyInjection.IServiceCollection serviceCollection)
    {
        try
        {
            // Logging goes to the console and to log4net, filtered by the configured section;
            // GatewayHost itself is registered as transient.
            serviceCollection.AddLogging(builder => builder.AddConsole().AddConfiguration(Configuration.GetSection(ResourceStrings.GetString(297073067))).AddLog4Net()).AddTransient<GatewayHost>();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    ///<summary>Sets and reads a Config File.</summary>
    private static void SetConfigFile()
    {
        try
        {
            // Convert.ToBoolean turns null into false and throws on text other than true or false;
            // any exception falls back to the filter being disabled.
            SolarTelemetry.SetFilterEnabled(Convert.ToBoolean(GetConfigValue(LocalizedStrings.GetTelemetryFilterKey())));
        }
        catch (Exception)
        {
            //fallback
            SolarTelemetry.SetFilterEnabled(false);
        }

        configurationLoader = new ConfigurationLoader();

        // Read may return null, and in that case the else branch below ends the process.
        SetSettings(configurationLoader.Read(CONFIGFILE));

        if (GetSettings() != null)
        {
            string uriString = String.Empty;
            if (Convert.ToBoolean(GetConfigValue(LocalizedStrings.GetUseHttpKey())))
            {
                uriString = @"http://" + GetSettings().SenecDevice.IPAdress + ":" + GetSettings().SenecDevice.Port;
            }
            else
            {
                uriString = @"https://" + GetSettings().SenecDevice.IPAdress + ":" + GetSettings().SenecDevice.Port;
            }

            // BaseUri is written back onto the settings object; SetRegistrationManager and every
            // poller descriptor later read it from there.
            GetSettings().SenecDevice.BaseUri = uriString;

            createAndRegisterDBDatapoints(GetSettings());
            SetDataBase(GetSettings());
        }
        else
        {
            SolarTelemetry.Log<GatewayHost>("Config File not defined!.", LogLevel.Critical, null, null, null, null);
            Console.ReadKey();
            Environment.Exit(-1);
        }

        if (GetSettings().SenecDevice != null)
        {
            SetUUID(GetSettings().SenecDevice.AccessData);
        }
    }

    private static void createAndRegisterDBDatapoints(GatewayConfiguration configdata)
    {
        // The configured GUIDs are loaded into the cache before any value is set by tag, and the
        // cost and CO2 rates are cached before the database step runs.
        GetValueStore().LoadGuids(configdata.DataPointGUIDs);

        GetValueStore().SetValueByTag(EnergyKey.COST_PER_KWH, configdata.CostPerKWH.Value);
        GetValueStore().SetValueByTag(EnergyKey.CO2_PER_KWH, configdata.CO2PerKWH.Value);

        SolarTelemetry.Log<GatewayHost>("Caching Datapoints complete", LogLevel.Debug, null, null, null, null);
    }

    private static void SetDataBase(GatewayConfiguration config)
    {
        Project localProject;
        try
        {
            // Applies pending EF Core migrations. Any failure ends the process after a key press,
            // because every later step reads or writes these tables.
            using (var realdataContext = new GatewayDbContext())
            {
                realdataContext.Database.Migrate();
            }
        }
        catch (Exception)
        {
            SolarTelemetry.Log<GatewayHost>("Database Migration:", LogLevel.Critical, null, null, null, null);

            Console.WriteLine("Bitte geben Sie target Database im Configfile an! \r\n gehen Sie dazu sicher, dass die migrations angewendet wurden. Schauen Sie dazu im member migrations.list und wenden Sie  die Datei im verzeichnis an.");
            Console.ReadKey();
            Environment.Exit(-1);
        }

        // The configured project is saved, and the ID of the returned record is used as the owner
        // of every datapoint below.
        localProject = GetDatapointRepository().SaveProject(GetSettings().Project, string.Empty);

        if (localProject != null)
        {
            // Declares each value the gateway persists. Most start from a text default taken from
            // a resource string, the two rates start from the configured values, the two
            // self-sufficiency archives start empty, and BILLING_INTERVAL starts at the current
            // UTC time.
            GetDatapointRepository().CreateDatapoint(EnergyKey.HOUSECONSUMPTION_DAY, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.BATTERY_CHARGEIN_DAY, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.GRID_FEEDIN_DAY, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.GRID_FEEDOUT_DAY, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.POWER_PRODUCTION_DAY, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.BATTERY_CHARGEOUT_DAY, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.SAVING_COST, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.SAVING_CO2, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.COST_PER_KWH, SampleKind.Float, localProject.ID, config.CostPerKWH.Value.ToString(), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.CO2_PER_KWH, SampleKind.Float, localProject.ID, config.CO2PerKWH.Value.ToString(), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.HOUSECONSUMPTION_SUM, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.BATTERY_CHARGEIN_SUM, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.GRID_FEEDIN_SUM, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.POWER_PRODUCTION_SUM, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.BATTERY_CHARGEOUT_SUM, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.GRID_FEEDOUT_SUM, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.SELF_SUFFICIENCY_QUALITY, SampleKind.Float, localProject.ID, ResourceStrings.GetString(297071830), default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.SELF_SUFFICIENCY, SampleKind.AutarkyArchive, localProject.ID, string.Empty, default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.SELF_SUFFICIENCY_TOTAL, SampleKind.AutarkyArchive, localProject.ID, string.Empty, default(DateTime));
            GetDatapointRepository().CreateDatapoint(EnergyKey.BILLING_INTERVAL, SampleKind.DateTime, localProject.ID, DateTime.UtcNow.ToString(), default(DateTime));

            SolarTelemetry.Log<GatewayHost>(ResourceStrings.GetString(297071822), LogLevel.Debug, null, null, null, null);
        }
        else
        {
            // With no project record, no datapoints are created, and LoadCachedValues then finds
            // nothing for the daily keys.
            SolarTelemetry.Log<GatewayHost>("No valid Project found: ErrorCode 404", LogLevel.Error, null, null, null, null);
        }
    }

    private static void SetUUID(string aRegData)
    {
        // Empty access data skips decryption. Otherwise the text is base64-decoded and passed with
        // an ASCII-encoded key and IV to the AES decrypt helper.
        if (aRegData.Length != 0)
        {
            string KEY = "AES_KEY_PLACEHLD";

            string IV = "AES_IV_PLACEHOLD";

            // Convert.FromBase64String throws FormatException on text that is not valid base64,
            // and nothing in this method catches it.
            byte[] cipherText = Convert.FromBase64String(aRegData);
            byte[] Key = Encoding.ASCII.GetBytes(KEY);
            byte[] iv = Encoding.ASCII.GetBytes(IV);

            // Decrypt the bytes to a string.
            AesCipher.DecryptStringFromBytes_Aes(cipherText, Key, iv);
        }
    }

    private static void LoadQualityRecords()
    {
        // An empty list is set first and then replaced by whatever the reader returns for the CSV
        // file under the data path.
        SetQualityRecords(new List<DateColorRange>());

        qualityCsvReader = new AutarkyQualityCsvReader();

        string qualityCsvPath = EnergyHelpers.CombineDataPath(ResourceStrings.GetString(297072063));
        EnergyHelpers.EnsureDirectoryExists(qualityCsvPath);
        SetQualityRecords(qualityCsvReader.ReadAutarkyQualityCSVFile(qualityCsvPath));
    }

    private static void SetWebServer()
    {
        // ushort.Parse runs outside the try, so a port that is empty, not numeric or above 65535
        // throws straight to the caller.
        ushort port = ushort.Parse(GetSettings().Device.Port);
        try
        {
            ws = new WebSocketGateway(port);
            ws.Start();
        }
        catch (Exception ex)
        {
            // Recovery happens only when the failure wraps an HttpListenerException. The allow and
            // block port rule commands are run for the port, and if the block command reports
            // success, Start is called again on ws.
            if (ex.InnerException != null && ex.InnerException is HttpListenerException)
            {
                SolarTelemetry.Log<GatewayHost>("Port is used by another Service, the Service will now switch to http.sys for the current Ressource!.", LogLevel.Warning, null, null, null, null);
                EnergyHelpers.TryRunAllowPortRuleCommand(port, false);

                if (EnergyHelpers.TryRunBlockPortRuleCommand(port, false))
                {
                    ws.Start();
                }
            }
            else
            {
                // Any other failure is only logged, and the server stays unstarted.
                SolarTelemetry.Log<GatewayHost>("Port muss securiert werden: ", LogLevel.Error, null, null, null, null);
            }
        }
    }

    private static void SetExportManager()
    {
        int exportTime = 0;
        // Unparsable text or a value of 1000 or less falls back to 30000; for example, "500" gives
        // 30000 and "60000" gives 60000.
        if (int.TryParse(GetConfigValue(LocalizedStrings.GetExportIntervalKey()), out exportTime) && exportTime > 1000)//greater then one second
        {
            dataCollector = new DatapointMonitor(exportTime);
        }
        else
        {
            dataCollector = new DatapointMonitor(30000);
        }
        // This instance replaces any monitor that GetDataCollector made earlier; on a restart the
        // old one has already been stopped by StopServices.
        dataCollector.Start();

        workerService = new DailyTotalsResetter();
        workerService.Start();

        SolarTelemetry.Log<GatewayHost>("Configured DBExport", LogLevel.Debug, null, null, null, null);
    }

    private static void LoadCachedValues()
    {
        // Cached values are looked up by the project GID from the settings, not by the database ID
        // that SetDataBase used.
        Guid projectId = GetSettings().Project.GID;
        List<EnergyKey> dayKeys = new List<EnergyKey>();
        dayKeys.Add(EnergyKey.HOUSECONSUMPTION_DAY);
        dayKeys.Add(EnergyKey.BATTERY_CHARGEIN_DAY);
        dayKeys.Add(EnergyKey.GRID_FEEDIN_DAY);
        dayKeys.Add(EnergyKey.GRID_FEEDOUT_DAY);
        dayKeys.Add(EnergyKey.POWER_PRODUCTION_DAY);
        dayKeys.Add(EnergyKey.BATTERY_CHARGEOUT_DAY);

        AutarkyValueArchive archive;
        Datapoint datapoint;
        float value;
        // A daily value whose timestamp, in local time, falls on another day than today is reset
        // to 0 in the database and read again. For example, a value stamped yesterday at 23:50
        // loads as 0, while one stamped today keeps its stored value.
        foreach (EnergyKey key in dayKeys)
        {
            datapoint = GetDatapointRepository().FindDatapoint(key, projectId);
            if (datapoint != null)
            {
                if (DateTime.Now.Date != datapoint.Timestamp.ToLocalTime().Date)
                {
                    GetDatapointRepository().UpdateFloatValue(key, 0f, projectId);
                    datapoint = GetDatapointRepository().FindDatapoint(key, projectId);
                }

                value = 0f;
                // Only Float datapoints whose text parses are copied into the cache; any other
                // datapoint leaves the cached value as it was.
                if (datapoint.ValueType == SampleKind.Float && float.TryParse(datapoint.Value, out value))
                {
                    GetValueStore().SetValueByTag(key, value);
                }
            }
        }

        // Totals, savings, rates and quality are copied without any date check, so they carry over
        // across days.
        GetValueStore().SetValueByTag(EnergyKey.SAVING_COST, GetDatapointRepository().GetFloatValue(EnergyKey.SAVING_COST, projectId));
        GetValueStore().SetValueByTag(EnergyKey.SAVING_CO2, GetDatapointRepository().GetFloatValue(EnergyKey.SAVING_CO2, projectId));
        GetValueStore().SetValueByTag(EnergyKey.COST_PER_KWH, GetDatapointRepository().GetFloatValue(EnergyKey.COST_PER_KWH, projectId));
        GetValueStore().SetValueByTag(EnergyKey.CO2_PER_KWH, GetDatapointRepository().GetFloatValue(EnergyKey.CO2_PER_KWH, projectId));
        GetValueStore().SetValueByTag(EnergyKey.HOUSECONSUMPTION_SUM, GetDatapointRepository().GetFloatValue(EnergyKey.HOUSECONSUMPTION_SUM, projectId));
        GetValueStore().SetValueByTag(EnergyKey.BATTERY_CHARGEIN_SUM, GetDatapointRepository().GetFloatValue(EnergyKey.BATTERY_CHARGEIN_SUM, projectId));
        GetValueStore().SetValueByTag(EnergyKey.GRID_FEEDIN_SUM, GetDatapointRepository().GetFloatValue(EnergyKey.GRID_FEEDIN_SUM, projectId));
        GetValueStore().SetValueByTag(EnergyKey.POWER_PRODUCTION_SUM, GetDatapointRepository().GetFloatValue(EnergyKey.POWER_PRODUCTION_SUM, projectId));
        GetValueStore().SetValueByTag(EnergyKey.BATTERY_CHARGEOUT_SUM, GetDatapointRepository().GetFloatValue(EnergyKey.BATTERY_CHARGEOUT_SUM, projectId));
        GetValueStore().SetValueByTag(EnergyKey.GRID_FEEDOUT_SUM, GetDatapointRepository().GetFloatValue(EnergyKey.GRID_FEEDOUT_SUM, projectId));
        GetValueStore().SetValueByTag(EnergyKey.SELF_SUFFICIENCY_QUALITY, GetDatapointRepository().GetFloatValue(EnergyKey.SELF_SUFFICIENCY_QUALITY, projectId));

        // The daily self-sufficiency archive drops entries older than 30 days before it is cached,
        // while the total archive is kept whole. A missing archive becomes a new empty one, so
        // both entries end up with an archive.
        archive = GetDatapointRepository().GetArchiveValue(EnergyKey.SELF_SUFFICIENCY, projectId);
        if (archive != null)
        {
            archive.RemoveOlderThen30DaysAutarkys();
            GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY).AutarkyValues = archive;
        }
        else
        {
            GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY).AutarkyValues = new AutarkyValueArchive();
        }

        archive = GetDatapointRepository().GetArchiveValue(EnergyKey.SELF_SUFFICIENCY_TOTAL, projectId);
        if (archive != null)
        {
            GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY_TOTAL).AutarkyValues = archive;
        }
        else
        {
            GetValueStore().GetEntryByTag(EnergyKey.SELF_SUFFICIENCY_TOTAL).AutarkyValues = new AutarkyValueArchive();
        }

        // The entry is found through the GUID mapped to BILLING_INTERVAL, and its Date is set from
        // the stored value.
        GetValueStore().GetEntries()[GetValueStore().GetGuidForTag(EnergyKey.BILLING_INTERVAL)].Date = GetDatapointRepository().GetDateTimeValue(EnergyKey.BILLING_INTERVAL, projectId);

        SolarTelemetry.Log<GatewayHost>(ResourceStrings.GetString(297071255), LogLevel.Debug, null, null, null, null);
    }

    private static void SetUploader()
    {
        int uploadInterval = 0;
        // The interval must exceed 10000; a missing setting, unparsable text or any smaller value
        // uses 30000. For example, "5000" gives 30000.
        if (int.TryParse(GetConfigValue(LocalizedStrings.GetUploadIntervalKey()), out uploadInterval) && uploadInterval > 10000)
        {
            periodicUploader = new PeriodicUploader(uploadInterval);
        }
        else
        {
            periodicUploader = new PeriodicUploader(30000);
        }
        periodicUploader.Start();
    }

    private static void SetTimeManager()
    {
        // The interval is fixed at 30000 and is not read from settings.
        syncWorker = new SelfSufficiencyUpdater(30000);
        syncWorker.Start(30000);
    }

    private static void SetRegistrationManager()
    {
        // A stored token that is not null or whitespace is reused through RegisterWithToken;
        // otherwise a fresh registration runs.
        string authToken = GetDatapointRepository().GetProjectAuthToken(GetSettings().Project.GID);
        if (!string.IsNullOrWhiteSpace(authToken))
        {
            GetCloudSync().RegisterWithToken(GetSettings().SenecDevice.BaseUri, GetSettings().DeviceInfo, authToken);
            return;
        }
        GetCloudSync().Register(GetSettings().SenecDevice.BaseUri, GetSettings().DeviceInfo);
    }

    private static void StartPollers()
    {
        pollerRegistry = new PollerRegistry();

        // Only files in the descriptor folder under the base directory whose extension equals the
        // resource string are read. Path.GetExtension includes the dot and the comparison is
        // case-sensitive, and Directory.GetFiles throws if the folder does not exist.
        foreach (var descriptorFile in Directory.GetFiles(Path.Combine(GetBaseDirectory(), ResourceStrings.GetString(297071423))).Where(p => Path.GetExtension(p) == ResourceStrings.GetString(297073061)).ToList())
        {
            var descriptor = ReadServiceDescriptor(descriptorFile);

            // Unreadable files yield null and are skipped. Each accepted descriptor gets the
            // device poll interval and base URI, which override any values in the file.
            if (descriptor != null)
            {
                descriptor.PollTime = GetSettings().SenecDevice.PollInterval;
                descriptor.BaseURL = GetSettings().SenecDevice.BaseUri;

                pollerRegistry.AddPoller(descriptor);
            }
        }
    }

    private static ServiceDescriptor ReadServiceDescriptor(string fqpath)
    {
        ServiceDescriptor descriptor = null;
        try
        {
            // A read or parse error is logged and leaves null; a file containing only JSON null
            // also yields null.
            descriptor = JsonConvert.DeserializeObject<ServiceDescriptor>(File.ReadAllText(fqpath));
        }
        catch (Exception ex)
        {
            SolarTelemetry.Log<GatewayHost>("Read Element from AQM: Error" + fqpath + " " + ex.Message + ResourceStrings.GetString(297064954), LogLevel.Error, null, null, null, null);
        }

        return descriptor;
    }

    /// <summary>
    /// Returns null for a missing key or, through the catch, when Configuration is null; callers
    /// turn null into false or into a failed TryParse.
    /// </summary>
    internal static string GetConfigValue(string aKey)
    {
        string result = null;
        try
        {
            result = Configuration[aKey];
        }
        catch (Exception ex)
        {
            SolarTelemetry.Log<GatewayHost>("Error accessing AppSettings - Check if property file is in place and readable. Error: " + ex.Message + ResourceStrings.GetString(297064954), LogLevel.Error, null, null, null, null);
        }
        return result;
    }

    private static void Shutdown()
    {
        StopServices();
    }

    private static void StopServices()
    {
        // Each component is stopped only if it exists, so this also works when startup did not get
        // that far. The fields keep the stopped instances until the startup chain replaces them.
        if (syncWorker != null)
        {
            syncWorker.Stop();
        }
        if (periodicUploader != null)
        {
            periodicUploader.Stop();
        }
        if (ws != null)
        {
            ws.Stop();
        }
        if (pollerRegistry != null)
        {
            pollerRegistry.CancelAll();
        }
        if (dataCollector != null)
        {
            dataCollector.Stop();
        }
        if (workerService != null)
        {
            workerService.Stop();
        }
    }
    #endregion

    #region private EventHandlers
    private static bool ConsoleCtrlCheck(ConsoleCtrlEvent ctrlType)
    {
        // Only close and shutdown events are handled: services stop and the process exits with -1.
        // Ctrl+C, Ctrl+Break and logoff return false, so the next handler in the chain deals with
        // them.
        if (ctrlType == ConsoleCtrlEvent.CTRL_CLOSE_EVENT || ctrlType == ConsoleCtrlEvent.CTRL_SHUTDOWN_EVENT)
        {
            Shutdown();
            isClosing = true;
            Environment.Exit(-1);
            return true;
        }
        return false;
    }
    #endregion

    #region public Methods

    internal static void ScheduleRestart()
    {
        // While dataLoading is true, further calls do nothing, so at most one restart runs at a
        // time. The restart runs on the thread pool after a 5000 ms delay, and
        // StartLocalSenecWebTask waits another 5000 ms after stopping services.
        if (!dataLoading)
        {
            CancellationTokenSource executionToken;
            int delayedStart;
            dataLoading = true;
            SolarTelemetry.Log<GatewayHost>("Started Task DataLoading", LogLevel.Information, null, null, null, null);
            executionToken = new CancellationTokenSource();
            delayedStart = 5000;
            Task.Run(async () =>
            {
                if (delayedStart > 0)
                {
                    Task.Delay(delayedStart).Wait();
                }
                await StartLocalSenecWebTask(executionToken.Token);
            });
        }
    }

    private static async Task StartLocalSenecWebTask(CancellationToken executionToken)
    {
        try
        {
            SolarTelemetry.Log<GatewayHost>("Starting local Task if not running", LogLevel.Debug, null, null, null, null);
            // The old instances are stopped before the fields are replaced, so the old server,
            // timers and pollers are no longer running when new ones start with the same port and
            // intervals.
            StopServices();
            SolarTelemetry.Log<GatewayHost>(ResourceStrings.GetString(297072131), LogLevel.Debug, null, null, null, null);
            await Task.Delay(5000);

            // Repeats Main's startup chain. If SetConfigFile finds no settings, it calls
            // Environment.Exit, which ends the whole process rather than just this task.
            loadEnvironment();
            CreateServices();
            SetConfigFile();
            LoadQualityRecords();
            SetWebServer();
            SetExportManager();
            LoadCachedValues();
            SetUploader();
            SetTimeManager();
            SetRegistrationManager();
            StartPollers();

            SolarTelemetry.Log<GatewayHost>("All Tasks are Running", LogLevel.Information, null, null, null, null);
            dataLoading = false;
        }
        catch (Exception e)
        {
            // A failure ends the chain partway through; components started before it keep running,
            // and dataLoading is cleared so that a later ScheduleRestart can try again.
            SolarTelemetry.Log<GatewayHost>(e.Message, LogLevel.Critical, null, null, e, null);
            dataLoading = false;
        }
    }

    internal static string GetBaseDirectory()
    {
        // This is the application's directory, not the current working directory; the app settings
        // file and the descriptor folder are resolved against it.
        return AppDomain.CurrentDomain.BaseDirectory;
    }

    #endregion
}
