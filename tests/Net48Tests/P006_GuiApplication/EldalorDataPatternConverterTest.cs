using System;
using System.IO;
using log4net.Util;
using Microsoft.Win32;
using SyvoVo.Converter.GuiApplication.Util;
using Xunit;

namespace Tests.P006
{
    public class EldalorDataPatternConverterTest
    {
        [Fact]
        public void LogPathLiesUnderTheInstallPathFromTheRegistryElseTheDocumentsFolder()
        {
            // Mono keeps HKEY_LOCAL_MACHINE under MONO_REGISTRY_PATH; point it at a temporary folder
            // unless the test run already did.
            string store = Path.Combine(Path.GetTempPath(), "p006-registry-" + Guid.NewGuid().ToString("N"));
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
            }

            string installPath = Path.Combine(Path.GetTempPath(), "p006-install");
            PatternString pattern = new PatternString();
            pattern.AddConverter("eldalordata", typeof(EldalorDataPatternConverter));
            pattern.ConversionPattern = "%eldalordata{Logs}";
            pattern.ActivateOptions();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryHelper.InstallKeyPath))
                {
                    key.SetValue(RegistryHelper.InstallPathValueName, installPath);
                }

                Assert.Equal(Path.Combine(installPath, "Logs"), pattern.Format());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(RegistryHelper.InstallKeyPath);
            }

            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Logs"), pattern.Format());
            if (Directory.Exists(store))
            {
                Directory.Delete(store, true);
            }
        }
    }
}
