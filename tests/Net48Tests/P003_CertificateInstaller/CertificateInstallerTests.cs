using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace Tests.P003
{
    /// <summary>
    /// The certificate installer (003) started under Mono, whose LocalMachine stores are certificate
    /// files in its machine-wide certificate folder. Certificates are made here with openssl.
    /// </summary>
    public class CertificateInstallerTests
    {
        private static (int ExitCode, string Output) Run(string workingDirectory, params string[] args)
        {
            string arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CertificateInstaller.exe") + "\"";
            foreach (string arg in args)
            {
                arguments += " \"" + arg + "\"";
            }
            ProcessStartInfo info = new ProcessStartInfo("mono", arguments)
            {
                WorkingDirectory = workingDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        [Fact]
        public void CertificateFileReachesTheMachineStoreOnce()
        {
            string dir = Path.Combine(Path.GetTempPath(), "p003-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "installer-test.pem");
            using (Process openssl = Process.Start("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=installer-test"
                + " -keyout \"" + Path.Combine(dir, "key.pem") + "\" -out \"" + file + "\""))
            {
                openssl.WaitForExit();
                Assert.Equal(0, openssl.ExitCode);
            }
            X509Certificate2 certificate = new X509Certificate2(file);
            try
            {
                var first = Run(dir, "--file", file, "--store", "my");
                var second = Run(dir, "--file", file, "--store", "my");

                Assert.Equal(0, first.ExitCode);
                Assert.Contains("Certificate successfully installed.", first.Output);
                Assert.Equal(0, second.ExitCode);
                Assert.Contains("Certificate already exists!", second.Output);
            }
            finally
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificate);
                store.Close();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void MissingFileArgumentIsRefused()
        {
            var result = Run(Path.GetTempPath(), "--store", "my");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Could not install certificate.", result.Output);
        }
    }
}
