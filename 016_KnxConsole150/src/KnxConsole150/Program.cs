using KnxConsole150.Falcon_Handler;
using KnxConsole150.Helper;
using KnxConsole150.Queue_Management;
using KnxConsole150.Websocket;
using Knx150ClientApi.FalconModels;
using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace KnxConsole150
{
    internal class Program
    {
        private static bool isExiting;
        private delegate bool ConsoleEventDelegate(int eventType);
        /// <summary>
        /// Kept in a static field so the delegate handed to native code is not garbage collected
        /// while Windows may still call it.
        /// </summary>
        private static ConsoleEventDelegate handler;
        internal const string ServiceName = "PribetorKnxService";
        internal const string ServiceDisplayName = "FENNORIO KNX Gateway";

        [DllImport("Kernel32", EntryPoint = "SetConsoleCtrlHandler")]
        private static extern bool SetConsoleCtrlHandler(ConsoleEventDelegate callback, bool add);

        /// <summary>
        /// Windows calls this on its own thread for console control events. Except for a user logoff
        /// while running as a service, it stops all jobs, then ends the process with exit code -1.
        /// </summary>
        private static bool onConsoleEvent(int eventType)
        {
            // 5 is CTRL_LOGOFF_EVENT, which a service receives whenever any user logs off.
            if (eventType == 5 && !Environment.UserInteractive)
                return false;
            ensureServiceStopped();
            isExiting = true;
            Environment.Exit(-1);
            return true;
        }

        private static FalconHandler _falcon;
        private static ClientHandler _clientHandler;
        private static Service _service;
        private static bool _hasStarted;
        private static bool loop;

        internal static bool HasStarted { get => _hasStarted; }

        private static void setHasStarted(bool val) => _hasStarted = val;

        internal static FalconHandler Falcon { get => _falcon; }
        internal static ClientHandler ClientHandler { get => _clientHandler; }

        private static void Main(string[] args)
        {
            // Set handler to capture cancel signals
            handler = onConsoleEvent;
            // Registered first, so a console close during startup still goes through the stop
            // path.
            SetConsoleCtrlHandler(handler, true);

            prepareAssemblies();

            //Use english culture
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            /// get service autostart setting and parse commandline
            loop = true;
            bool started = false;
            // Stays true if reading the setting throws, so a broken settings file still starts
            // automatically.
            bool autostart = true;

            try
            {
                autostart = Properties.Settings.Default.Autostart;

                // loop is the out value. An exit argument sets it false, so the while loop never
                // runs and nothing is started.
                parseArguments(args, out loop);
            }
            catch (Exception ex)
            {
                // Offers to attach a debugger. Afterwards Main continues with whatever autostart
                // and loop hold at that point.
                Debugger.Launch();
            }

            #region loop block if no autostart
            if (!autostart)
            {
                Console.WriteLine(StringResources.program_prompt_start);
            }

            while (loop)
            {
                /// exec from console
                if (Environment.UserInteractive)
                {
                    string cmd;

                    /// don't block main loop if autostart is enabled
                    if (!autostart)
                    {
                        try
                        {
                            cmd = Console.ReadLine();
                            if (cmd == null)
                            {
                                // End of input: no command can come any more, so the gateway goes on
                                // as it is until the process ends.
                                Thread.Sleep(Timeout.Infinite);
                            }
                        }
                        catch (Exception ex)
                        {
                            /// log this error to the console because installation may be currupt
                            /// and log to db because saving settings or writing logs can't work
                            dynamic logMessage = Logging.getJsonForException(ex);
                            QueueManagement.AddExceptionMessageToDB(logMessage.ToString(), MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().ReflectedType.ToString(), MethodBase.GetCurrentMethod().GetCurrentLineNumber());
                            ConsoleWrapper.WriteException(logMessage.ToString());
                            // An unreadable console counts as an empty command, so nothing is
                            // started or stopped on this pass.
                            cmd = string.Empty;
                        }
                    }
                    else
                    {
                        cmd = string.Empty;
                    }

                    // Commands match in any letter case, and autostart takes the start branch
                    // without a command.
                    if (cmd.ToLower() == "start" || autostart)
                    {
                        /// only launch service once
                        if (!started)
                        {
                            if (startService())
                            {
                                ConsoleWrapper.WriteInformation("successfully started router connections and communication channels", ConsoleColor.White);
                                started = true;
                                /// autostart => disable autostart after first run
                                autostart = false;
                            }
                            else
                            {
                                ConsoleWrapper.WriteException("There was an unexpected error in the program.");
                                /// don't restart proccess/service forever!!!
                                autostart = false;
                            }
                        }
                        else
                        {
                            ConsoleWrapper.WriteWarning("already started");
                        }
                    }
                    else if (cmd.ToLower() == "restart")
                    {
                        stopService();
                        started = false;
                        loop = true;
                        autostart = true;
                    }
                    else if (cmd.ToLower() == "quit")
                    {
                        stopService();
                        started = false;
                        loop = false;
                    }
                }
                else
                {
                    /// exec as windows service
                    if (_service == null)
                    {
                        // ServiceBase.Run blocks until the service stops. Only then is _service
                        // set, and the Service is disposed as the using block ends.
                        using (Service service = new Service())
                        {
                            ServiceBase.Run(service);
                            _service = service;
                        }
                    }
                    else
                    {
                        // Reached after the service has stopped; the loop keeps polling every 20
                        // ms until loop is cleared.
                        Thread.Sleep(20);
                    }
                }
            }
                #endregion
         }



        #region functions



        /// <summary>
        /// parse commandline arguments (key=value)
        /// </summary>
        /// <param name="args">arguments</param>
        /// <param name="defaultStart">false if the main loop must not run</param>
        private static void parseArguments(string[] args, out bool defaultStart)
        {
            // Only an exit argument clears this. Keys are compared lowercased and unknown keys are
            // ignored.
            defaultStart = true;

            foreach (string arg in args)
            {
                var argument = Utility.parseArgument(arg);

                /* add new one here if arguments do other things than autostart  */
                switch (argument.Key.ToLower())
                {
                    case ArgumentNames.PORT:
                        // Convert.ToUInt16 throws for text that is not a number or lies outside 0
                        // to 65535. The exception leaves parseArguments and is caught in Main.
                        ushort newPort = Convert.ToUInt16(argument.Value);

                        /// remove old url reservation
                        Utility.removeUrlReservation(Properties.Settings.Default.Port);

                        /// reserve new port
                        if (newPort != 0)
                        {
                            // Port 0 only removes the old reservation, and 0 is still saved as the
                            // port.
                            Utility.reserveUrl(newPort);
                        }

                        /// save new port
                        Properties.Settings.Default.Port = newPort;
                        // Persisted for later runs; startService in this run reads the same
                        // in-memory value.
                        Properties.Settings.Default.Save();
                        break;
                    case "exit":
                        defaultStart = false;
                        break;
                }
            }

        }

        private static void ensureServiceStopped()
        {
            /// stop all
            stopService();
        }

        /// <summary>
        /// Start service internally
        /// </summary>
        internal static bool startService()
        {
            // Each step below runs only while result is still true, because && skips the call. For
            // example, a failed QueueManagement.Start also skips startServer and the router start.
            bool result = true;

            try
            {
                // resetUserConfig catches all its errors, so a failed delete only prints a warning
                // and startup goes on.
                resetUserConfig("obsolete.tmp");

                /// start queueuing
                result = result && QueueManagement.Start();


                int archiveLimit;
                try
                {
                    archiveLimit = Properties.Settings.Default.ArchiveLimit;
                }
                catch (Exception ex)
                {
                    QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString(), MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().ReflectedType.ToString(), MethodBase.GetCurrentMethod().GetCurrentLineNumber());
                    ConsoleWrapper.WriteWarning("Loading archive limit setting failed. Use 250 entries instead.");
                    archiveLimit = 100;
                }

                QueueManagement.archiveLimit = archiveLimit;


                ushort port;
                ushort securePort;

                try
                {
                    port = Properties.Settings.Default.Port;
                    securePort = Properties.Settings.Default.SslPort;
                }
                catch (Exception ex)
                {
                    QueueManagement.AddExceptionMessageToDB(Logging.getJsonForException(ex).ToString(), MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().ReflectedType.ToString(), MethodBase.GetCurrentMethod().GetCurrentLineNumber());
                    ConsoleWrapper.WriteWarning("Loading port settings failed. Use defaults ws:8090 wss:8090 instead.");
                    port = 8090;
                    securePort = 8443;
                }

                // Created even if the queue failed to start; startServer is then skipped by the
                // result check.
                _clientHandler = new ClientHandler(port, securePort);

                result = result && _clientHandler.startServer();

                ConsoleWrapper.WriteDebug("starting knxlaus...");

                _falcon = new FalconHandler();

                result = result && _falcon.Start(QueueManagement.Routers);

                /// run async status poll
                if (result)
                {
                    // Fire and forget: startService returns without waiting, and exceptions thrown
                    // inside pollIpInterfaces are not observed here. Every callback queues a device
                    // discovery message for websocket clients.
                    Task.Run(() => _falcon.pollIpInterfaces(data =>
                    {
                            /// report to other clients
                            QueueManagement.AddMessageToSendQueue(new ToRouterMessageModel
                        {
                            KNXMessageType = Websocket.Param.KNXMessageType.Message_DeviceDiscovery
                        });

                    }));
                }

                setHasStarted(true);
            }
            catch (ConfigurationErrorsException ex)
            {
                /// configuration is probably corrupt
                if(ex.InnerException != null && ex.InnerException is ConfigurationErrorsException)
                {
                    var configEx = ex.InnerException as ConfigurationErrorsException;

                    // Only a damaged user.config is deleted, so the next start falls back to the
                    // default settings.
                    if (Path.GetFileName(configEx.Filename) == "user.config")
                    {
                        deleteUserConfig(configEx.Filename);
                    }
                }

                dynamic logMessage = Logging.getJsonForException(ex);
                ConsoleWrapper.WriteWarning("failed to start service! An unexpected exception has been catched. Contact administrator and send him the message below! " + logMessage.ToString());
                result = false;
            }
            catch (Exception ex)
            {
                dynamic logMessage = Logging.getJsonForException(ex);
                ConsoleWrapper.WriteException("failed to start service! An unexpected exception has been catched. Contact administrator and send him the message below! " + logMessage.ToString());
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Stop service internally
        /// </summary>
        internal static void stopService()
        {
            // Runs whether or not startService succeeded. The queue is always stopped, but the
            // websocket server and routers only when they were created.
            ConsoleWrapper.WriteDebug("stopping queue...");
            QueueManagement.Stop();

            if (_clientHandler != null)
            {
                ConsoleWrapper.WriteDebug("stopping websocket server...");
                _clientHandler.stopServer();
            }

            if (_falcon != null)
            {
                ConsoleWrapper.WriteDebug("disconnecting knx router...");
                // Counters are saved while the router connection is still open, and Dispose comes
                // last.
                _falcon.saveAllCounter();
                _falcon.Dispose();
            }

            _hasStarted = false;
            loop = false;
            ConsoleWrapper.WriteInformation("successfully stopped all internal jobs", ConsoleColor.White);
        }

        /// <summary>
        /// save new user comfigurations, (port...)
        /// </summary>
        /// <param name="file"></param>
        private static void resetUserConfig(string file)
        {
            /// we are giving up here!!!!
            /// resolution: start a process because configuration does not handle and cache any user setting in memory
            /// so that it can't save one by our own...
            try
            {
                int exitCode;

                ProcessStartInfo processInfo;

                using (Process process = new Process())
                {
                    processInfo = process.StartInfo;
                    processInfo.FileName = "cmd.exe";
                    processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // Must stay false, because EnvironmentVariables is only passed to the child
                    // process when the shell is not used.
                    processInfo.UseShellExecute = false;
                    processInfo.CreateNoWindow = true;
                    /// pass the file name as environment variable so that it is never parsed as command text
                    processInfo.EnvironmentVariables["KNX_DELETE_FILE"] = file;
                    /// /C => terminate after finishing Process
                    processInfo.Arguments = "/C timeout 1 >nul && del \"%KNX_DELETE_FILE%\"";

                    // Blocks startup for about a second, because of the timeout before del.
                    process.Start();
                    process.WaitForExit();

                    // Read inside the using block, before the process object is disposed.
                    exitCode = process.ExitCode;
                }

                /// Proof if CMD exited with error code like "Path not found..."
                if (exitCode != 0)
                    throw new InvalidOperationException();
            }
            catch (Exception ex)
            {
                dynamic logMessage = Logging.getJsonForException(ex);
                ConsoleWrapper.WriteWarning("failed to reset browser settings. still browser ports will not change! " + logMessage.ToString());
            }
        }

        /// <summary>
        /// get app setting value for key parameter
        /// </summary>
        /// <param name="key">key parameter</param>
        private static string getAppSettingValue(string key)
        {
            try
            {
                // Yields null both for a missing key and when the config file cannot be read.
                return ConfigurationManager.AppSettings[key] ?? null;
            }
            catch (ConfigurationErrorsException ex)
            {
                /// save informations to db
                dynamic logMessage = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(logMessage.ToString(), MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().ReflectedType.ToString(), MethodBase.GetCurrentMethod().GetCurrentLineNumber());
                ConsoleWrapper.WriteException("Loading app setting failed. Error message: '" + logMessage.ToString() + "'");
                return null;
            }
        }

        /// <summary>
        /// delete corrupt user.config file
        /// </summary>
        /// <param name="configFile"></param>
        private static void deleteUserConfig(string configFile)
        {
            try
            {
                // File.Delete does nothing when the file is already gone. Other failures are
                // logged and swallowed.
                File.Delete(configFile);
            }
            catch (Exception ex)
            {
                /// save informations to db
                dynamic logMessage = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(logMessage.ToString(), MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().ReflectedType.ToString(), MethodBase.GetCurrentMethod().GetCurrentLineNumber());
                ConsoleWrapper.WriteException("Delete aspnet_client folder failed. Error message: '" + logMessage.ToString() + "'");
            }
        }

        private static void prepareAssemblies()
        {
            try
            {
                // CodeBase is a file URI; Uri.LocalPath turns it back into a plain local path, whose
                // directory is taken.
                string path = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(Program)).CodeBase).LocalPath);

                string oldTmpAssemblyPath = Path.Combine(path, "wsmanaged_oem.dll");
                string newTmpAssemblyOemPath = Path.Combine(path, "wsmanaged_fi_oem.dll");

                // Copies only when the new name is missing, so an existing file is never
                // overwritten and later starts do nothing here.
                if (File.Exists(oldTmpAssemblyPath) && !File.Exists(newTmpAssemblyOemPath))
                    File.Copy(oldTmpAssemblyPath, newTmpAssemblyOemPath);
            }
            catch (Exception ex)
            {
                /// save informations to db
                dynamic logMessage = Logging.getJsonForException(ex);
                QueueManagement.AddExceptionMessageToDB(logMessage.ToString(), MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().ReflectedType.ToString(), MethodBase.GetCurrentMethod().GetCurrentLineNumber());
                ConsoleWrapper.WriteException("prepare temporary assemblies failed. Error message: '" + logMessage.ToString() + "'");
            }
        }
        #endregion
    }
}
