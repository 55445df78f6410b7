using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Tests.Shared;
using Xunit;

namespace Tests.P003
{
    public class CertificateInstallerTests
    {
        [Fact]
        public void CertificateFileReachesTheMachineStore()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cer");
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=installer-test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1)))
                {
                    File.WriteAllBytes(file, certificate.Export(X509ContentType.Cert));
                }
            }
            try
            {
                var result = TestEnvironment.RunProgram("CertificateInstaller.dll", Path.GetTempPath(), null, "--file", file, "--store", "root");

                if (OperatingSystem.IsWindows())
                {
                    Assert.Equal(0, result.ExitCode);
                }
                else
                {
                    // Linux keeps the LocalMachine stores read-only: opening the store for writing throws and the program ends on it.
                    Assert.NotEqual(0, result.ExitCode);
                    Assert.Contains("CryptographicException", result.Output);
                    Assert.DoesNotContain("successfully installed", result.Output);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingFileArgumentIsRefused()
        {
            var result = TestEnvironment.RunProgram("CertificateInstaller.dll", Path.GetTempPath(), null, "--store", "my");

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("Could not install certificate.", result.Output);
        }
    }
}
