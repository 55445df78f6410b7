using System;
using System.Diagnostics;
using System.IO;
using log4net;
using Microsoft.Win32;

/// <summary>
/// Reads the installation settings from the registry and manages the automatic start of the programs
/// </summary>
public sealed class AutoStartRegistry
{
    #region Cste

    /// <summary>
    /// Defines where the automatic start is registered.
    /// </summary>
    public enum AutoStartMode
    {
        /// <summary>
        /// No automatic start
        /// </summary>
        Inactive = 0,
        /// <summary>
        /// Automatic start for all users of the local machine
        /// </summary>
        LocalMachine = 1,
        /// <summary>
        /// Automatic start for the current user
        /// </summary>
        CurrentUser = 2
    }

    #endregion

    #region ILog declaration
    /// <summary>
    /// Generator of log files
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase
        .GetCurrentMethod().DeclaringType);
    #endregion

    #region Public static methods

    /// <summary>
    /// Builds the registry key path of the specified program
    /// </summary>
    /// <param name="projCode">Registry name of the program</param>
    /// <returns>Registry key path</returns>
    public static string BuildKeyPath(string projCode)
    {
        // The program name is appended to a fixed prefix with no separator, so the prefix must end
        // with the path delimiter itself.
        return StringDecoder.Lookup(-222788367) + projCode;
    }

    /// <summary>
    /// Gets the installation path stored for the local machine
    /// </summary>
    /// <returns>Installation path, empty if not found</returns>
    public static string GetInstallPath()
    {
        string installPath = string.Empty;
        // The key is opened read-only, so this works without write access to the machine hive; a
        // missing key or value yields an empty string rather than null.
        RegistryKey local = Registry.LocalMachine.OpenSubKey(StringDecoder.Lookup(-222788306), false);
        if (local != null)
        {
            object value = local.GetValue(StringDecoder.Lookup(-222788325));

            if (value != null)
            {
                installPath = value.ToString();
            }
        }
        return installPath;
    }

    /// <summary>
    /// Gets the host name stored for the local machine
    /// </summary>
    /// <returns>Host name, empty if not found</returns>
    public static string GetHostName()
    {
        return readMachineSetting(StringDecoder.Lookup(-222788336));
    }

    /// <summary>
    /// Gets the program directory stored for the local machine
    /// </summary>
    /// <returns>Program directory, empty if not found</returns>
    public static string GetProgramDirectory()
    {
        return readMachineSetting(StringDecoder.Lookup(-222788250));
    }

    /// <summary>
    /// Gets the data directory stored for the local machine
    /// </summary>
    /// <returns>Data directory, empty if not found</returns>
    public static string GetDataDirectory()
    {
        return readMachineSetting(StringDecoder.Lookup(-222788228));
    }

    /// <summary>
    /// Writes a value in the registry of the current user, creating the key if needed
    /// </summary>
    /// <param name="keyPath">Path of the key</param>
    /// <param name="valueName">Name of the value</param>
    /// <param name="value">Value to write</param>
    public static void SetUserValue(string keyPath, string valueName, string value)
    {
        // Opening with write access first lets an existing key be reused; CreateSubKey is only
        // reached when the key does not exist yet.
        RegistryKey userKey = Registry.CurrentUser.OpenSubKey(keyPath, true);
        if (userKey == null)
        {
            userKey = Registry.CurrentUser.CreateSubKey(keyPath);
        }
        // The opened or created key is not closed here, so its handle stays open until it is
        // collected.
        userKey.SetValue(valueName, value);
    }

    /// <summary>
    /// Reads a value in the registry of the current user
    /// </summary>
    /// <param name="keyPath">Path of the key</param>
    /// <param name="valueName">Name of the value</param>
    /// <returns>Value read, empty if not found</returns>
    public static string GetUserValue(string keyPath, string valueName)
    {
        string userValue = string.Empty;
        RegistryKey userKey = Registry.CurrentUser.OpenSubKey(keyPath, false);
        if (userKey != null)
        {
            object value = userKey.GetValue(valueName);
            if (value != null)
            {
                userValue = value.ToString();
            }
        }
        return userValue;
    }

    /// <summary>
    /// Gets the path of the executable registered for the specified program
    /// </summary>
    /// <param name="projCode">Registry name of the program</param>
    /// <returns>Path of the executable, empty if not found</returns>
    public static string GetAppPath(string projCode)
    {
        string appPath = string.Empty;
        // The program key and a fixed suffix are joined directly, so projCode must not carry its
        // own delimiters.
        RegistryKey local = Registry.LocalMachine.OpenSubKey(StringDecoder.Lookup(-222788367) + projCode + StringDecoder.Lookup(-222788239));
        if (local != null)
        {
            object value = local.GetValue(StringDecoder.Lookup(-222788284));

            if (value != null)
            {
                appPath = value.ToString();
            }
        }
        return appPath;
    }

    /// <summary>
    /// Registers or removes the automatic start of a program
    /// </summary>
    /// <param name="name">Name of the entry</param>
    /// <param name="command">Command to start</param>
    /// <param name="mode">Where the automatic start is registered</param>
    public static void ApplyAutoStart(string name, string command, AutoStartMode mode)
    {
        log.Info(StringDecoder.Lookup(-222788270) + name + StringDecoder.Lookup(-222788162) + command
            + StringDecoder.Lookup(-222788172) + mode);
        // Each mode first removes the entry from the other location and then writes its own, so at
        // most one location keeps the entry after the call.
        switch (mode)
        {
            case AutoStartMode.Inactive:
                // Both removals are attempted for Inactive; each is a no-op when the entry is
                // already absent.
                registerForAllUsers(name, command, false);
                writeCurrentUserRunValue(name, command, false);
                break;
            case AutoStartMode.LocalMachine:
                // The current-user entry is removed before the machine entry is added so
                // DetectMode never sees both.
                writeCurrentUserRunValue(name, command, false);
                registerForAllUsers(name, command, true);
                break;
            case AutoStartMode.CurrentUser:
                registerForAllUsers(name, command, false);
                writeCurrentUserRunValue(name, command, true);
                break;
        }
    }

    /// <summary>
    /// Finds where the automatic start of a program is registered
    /// </summary>
    /// <param name="name">Name of the entry</param>
    /// <returns>Where the automatic start is registered</returns>
    public static AutoStartMode DetectMode(string name)
    {
        AutoStartMode mode = AutoStartMode.Inactive;
        // The machine location is checked first, so an entry present in both places is reported as
        // LocalMachine.
        if (hasRunValue(Registry.LocalMachine, name))
        {
            mode = AutoStartMode.LocalMachine;
        }
        else if (hasRunValue(Registry.CurrentUser, name))
        {
            mode = AutoStartMode.CurrentUser;
        }
        log.Info(StringDecoder.Lookup(-222788136) + name + StringDecoder.Lookup(-222774711) + mode);
        return mode;
    }

    #endregion

    #region Private static methods

    /// <summary>
    /// Runs the registration tool to add or remove the entry for all users
    /// </summary>
    /// <param name="name">Name of the entry</param>
    /// <param name="command">Command to start</param>
    /// <param name="enable">True to add the entry, false to remove it</param>
    private static void registerForAllUsers(string name, string command, bool enable)
    {
        try
        {
            // Removal asks DetectMode, which only looks at the machine entry first; a null switch
            // means there is nothing to remove for all users and no process is started.
            string registrationSwitch = getRegistrationSwitch(name, enable);
            if (!string.IsNullOrEmpty(registrationSwitch))
            {
                Process registration = new Process();
                // The registration tool is looked up in the program directory read from the
                // registry; an empty directory makes the path relative to the current directory.
                registration.StartInfo.FileName = Path.Combine(GetProgramDirectory(), StringDecoder.Lookup(-222788213));
                registration.StartInfo.Arguments = registrationSwitch + StringDecoder.Lookup(-222788118) + name
                    + StringDecoder.Lookup(-222788127) + command + StringDecoder.Lookup(-222788105);
                registration.Start();
                // Waiting for exit makes the machine entry change visible before the caller goes
                // on, for example before a later DetectMode call.
                registration.WaitForExit();
            }
        }
        catch (Exception error)
        {
            log.Error(error);
            // Any failure, including a tool that cannot be found, is logged and rethrown as an
            // application error, so callers of ApplyAutoStart must expect it.
            throw new AppException(AppException.AutoStartError, true, error, new string[0]);
        }
    }

    /// <summary>
    /// Gives the switch of the registration tool, null when nothing has to be done
    /// </summary>
    /// <param name="name">Name of the entry</param>
    /// <param name="enable">True to add the entry, false to remove it</param>
    /// <returns>Switch of the registration tool</returns>
    private static string getRegistrationSwitch(string name, bool enable)
    {
        string registrationSwitch = null;
        if (!enable)
        {
            // Removal is only requested when the entry is actually registered for all users, which
            // avoids running the tool needlessly.
            if (DetectMode(name) == AutoStartMode.LocalMachine)
            {
                registrationSwitch = StringDecoder.Lookup(-222788145);
            }
        }
        else
        {
            registrationSwitch = StringDecoder.Lookup(-222788158);
        }
        return registrationSwitch;
    }

    /// <summary>
    /// Tells whether the automatic start entry exists under the given root
    /// </summary>
    /// <param name="root">Registry root</param>
    /// <param name="name">Name of the entry</param>
    /// <returns>True if the entry exists</returns>
    private static bool hasRunValue(RegistryKey root, string name)
    {
        bool found = false;
        RegistryKey runKey = root.OpenSubKey(StringDecoder.Lookup(-222789084), false);
        // A missing run key is treated the same as a missing entry.
        if (runKey != null && runKey.GetValue(name) != null)
        {
            found = true;
        }
        return found;
    }

    /// <summary>
    /// Adds or removes the automatic start entry of the current user
    /// </summary>
    /// <param name="name">Name of the entry</param>
    /// <param name="command">Command to start</param>
    /// <param name="enable">True to add the entry, false to remove it</param>
    private static void writeCurrentUserRunValue(string name, string command, bool enable)
    {
        // The run key is opened for writing; when it is missing nothing is created and only an
        // error is logged, so the call silently has no effect.
        RegistryKey runKey = Registry.CurrentUser.OpenSubKey(StringDecoder.Lookup(-222789084), true);
        if (runKey != null)
        {
            if (enable)
            {
                runKey.SetValue(name, command);
            }
            else if (runKey.GetValue(name) != null)
            {
                // The extra null check and the false flag both avoid an exception when the entry
                // is already gone.
                runKey.DeleteValue(name, false);
            }
        }
        else
        {
            log.Error(StringDecoder.Lookup(-222789104));
        }
    }

    /// <summary>
    /// Reads a setting of the local machine
    /// </summary>
    /// <param name="valueName">Name of the setting</param>
    /// <returns>Value of the setting, empty if not found</returns>
    private static string readMachineSetting(string valueName)
    {
        string setting = string.Empty;
        // All machine settings are read from one key; each getter differs only by the value name.
        RegistryKey settingsKey = Registry.LocalMachine.OpenSubKey(StringDecoder.Lookup(-222788956));
        if (settingsKey != null)
        {
            object value = settingsKey.GetValue(valueName);
            if (value != null)
            {
                setting = value.ToString();
                if (log.IsInfoEnabled)
                {
                    // The message is written at debug level but guarded by the info check, so it
                    // depends on both levels being enabled.
                    log.DebugFormat(StringDecoder.Lookup(-222788964), Registry.LocalMachine.ToString(),
                        StringDecoder.Lookup(-222788900), StringDecoder.Lookup(-222788819),
                        StringDecoder.Lookup(-222788807), StringDecoder.Lookup(-222788850), valueName, setting);
                }
            }
            else if (log.IsErrorEnabled)
            {
                log.DebugFormat(StringDecoder.Lookup(-222788862), Registry.LocalMachine.ToString(),
                    StringDecoder.Lookup(-222788900), StringDecoder.Lookup(-222788819),
                    StringDecoder.Lookup(-222788807), StringDecoder.Lookup(-222788850), valueName);
            }
        }
        else if (log.IsErrorEnabled)
        {
            log.DebugFormat(StringDecoder.Lookup(-222788772), Registry.LocalMachine.ToString(),
                StringDecoder.Lookup(-222788900), StringDecoder.Lookup(-222788819),
                StringDecoder.Lookup(-222788807), StringDecoder.Lookup(-222788850));
        }
        return setting;
    }

    #endregion
}
