using System;
using Microsoft.Win32;


namespace SyvoVo.Converter.GuiApplication.Util
{
    /// <summary>
    /// Reads the converter's settings from the registry.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE that holds the install path.
        /// </summary>
        public const string InstallKeyPath = @"SOFTWARE\Eldalor";

        /// <summary>
        /// Name of the value that holds the install path.
        /// </summary>
        public const string InstallPathValueName = "InstallPath";

        /// <summary>
        /// Returns the install path, or String.Empty when the key or value is missing.
        /// </summary>
        /// <returns>install path or String.Empty</returns>
        public static string ReadInstallPathFromRegistry()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstallKeyPath))
            {
                if (key != null)
                {
                    string value = key.GetValue(InstallPathValueName) as string;
                    if (value != null)
                    {
                        return value;
                    }
                }
            }

            return String.Empty;
        }
    }
}
