using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using log4net.Config;

// Identifies the program; TimeoutGuard names its single-instance lock after it.
[assembly: Guid("5d0f3c2e-8a41-4b7c-9e3a-2f6b1c7d9a10")]

/// <summary>
/// Starts the launcher
/// </summary>
internal static class Program
{
    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Waits this long for a previous instance to end, e.g. when the launcher restarts itself
    /// </summary>
    private const int InstanceTimeout = 10000;

    [STAThread]
    private static void Main(string[] args)
    {
        // log4net reads its configuration from the program's .config file.
        XmlConfigurator.Configure();
        // The autostart switch is the one SaveSettings appends to the command of the Run key.
        string autoStartSwitch = StringDecoder.Lookup(-222780714).Trim();
        bool autoStart = args.Any(arg => arg.Trim() == autoStartSwitch);
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        TimeoutGuard guard = null;
        try
        {
            guard = new TimeoutGuard(InstanceTimeout);
        }
        catch (TimeoutException ex)
        {
            Log.Error(ex.Message, ex);
            return;
        }
        catch (PlatformNotSupportedException ex)
        {
            // Mono can't set the access rules of the lock: the program runs without it.
            Log.Warn("Single-instance lock not available on this platform: " + ex.Message);
        }
        try
        {
            new AppHost(autoStart).Run();
        }
        finally
        {
            if (guard != null)
            {
                guard.Dispose();
            }
        }
    }
}
