/*
 * Looks up certificates by thumbprint and binds or unbinds them to an HTTPS port by running netsh.
 * The active certificate is the one whose thumbprint is saved in the settings. bindCertToPort and
 * changeCertBinding fall back to that setting when no certificate is passed in. Every store access
 * opens the store read-only and disposes it in a finally block.
 */
using Knx150ClientApi.Models;
using KnxConsole150.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace KnxConsole150.Helper
{
    /// <summary>
    /// Reads certificates from the LocalMachine personal store (off Windows: the user's) and manages the HTTP.sys SSL binding
    /// through netsh.
    /// </summary>
    class CertificateManager
    {
        /// <summary>
        /// Returns null when the saved thumbprint matches no certificate in the store.
        /// </summary>
        internal static Certificate getActiveCert()
        {
            Certificate ActiveCertificate = null;
            X509Certificate2 x509Cert = getCertFromStore(Settings.Default.CertificateThumbprint);
            if (x509Cert != null)
            {
                ActiveCertificate = new Certificate
                {
                    Name = x509Cert.FriendlyName,
                    Thumbprint = x509Cert.Thumbprint
                };
            }
                return ActiveCertificate;
        }

        internal static X509Certificate2 getCertFromStore(string thumbprint)
        {
            X509Certificate2 certfromStore = null;

            // This needs read access to the LocalMachine "My" store (off Windows: the user's "My" store).
            X509Store store = new X509Store(StoreName.My, OperatingSystem.IsWindows() ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);

                int numberOfCertificates = store.Certificates.Count;

                // Thumbprints are compared case-insensitively through ToLower, and the loop stops
                // at the first match.
                for (int i = 0; (i < numberOfCertificates) && (certfromStore == null); i++)
                {
                    if (store.Certificates[i].Thumbprint.ToLower() == thumbprint.ToLower())
                    {
                        certfromStore = store.Certificates[i];
                    }
                }
                store.Close();
            }
            finally
            {
                store.Dispose();
            }


            return certfromStore;
        }

        /// <summary>
        /// Returns the friendly name and thumbprint of every certificate in the store, or an empty
        /// list if the store holds none.
        /// </summary>
        internal static List<Certificate> getAvailableCerts()
        {
            List<Certificate> certifcateList = new List<Certificate>();

            X509Store store = new X509Store(StoreName.My, OperatingSystem.IsWindows() ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);

                foreach (var x509Cert in store.Certificates)
                {
                    certifcateList.Add(new Certificate
                    {
                        Name = x509Cert.FriendlyName,
                        Thumbprint = x509Cert.Thumbprint
                    });
                }

                store.Close();
            }
            finally
            {
                store.Dispose();
            }
            return certifcateList;
        }

        /// <summary>
        /// An explicit cert takes precedence; otherwise the thumbprint from the settings is used.
        /// With neither, the method only warns and returns.
        /// </summary>
        internal static void bindCertToPort(ushort port, Certificate cert = null)
        {
            if (cert == null)
            {
                if(!string.IsNullOrEmpty(Settings.Default.CertificateThumbprint))
                {
                    cert = new Certificate();
                    cert.Thumbprint = Settings.Default.CertificateThumbprint;
                }
            }
            if (cert == null)
            {
                ConsoleWrapper.WriteWarning("Certificate must not be null on KNX server Port binding");
                return;
            }
            // The appid is the assembly's GuidAttribute, so the assembly must carry one or the [0]
            // index throws.
            string ApplicationId = ((System.Runtime.InteropServices.GuidAttribute)typeof(Program).Assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true)[0]).Value;
            string parameters = string.Format("http add sslcert ipport=0.0.0.0:{0} certhash={1} appid={2}", port, cert.Thumbprint, ApplicationId);
            // The runas verb together with UseShellExecute starts netsh elevated, which it needs
            // in order to change HTTP.sys bindings. The caller then waits for netsh to exit.
            var psi = new ProcessStartInfo(@"netsh.exe", parameters)
            {
                Verb = "runas",
                CreateNoWindow = true, 
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true,
            };

            Process.Start(psi).WaitForExit();
            ConsoleWrapper.WriteColoredLine("Certificate with Thumbprint \"" + cert.Thumbprint + "\" is now bind with Port " + port, ConsoleColor.Magenta);
        }

        internal static void removeCertBinding(ushort port)
        {
            string parameters = string.Format("http delete sslcert ipport=0.0.0.0:{0}", port);
            var psi = new ProcessStartInfo(@"netsh.exe", parameters)
            {
                Verb = "runas",
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true
            };
            Process.Start(psi).WaitForExit();
        }

        internal static void changeCertBinding(ushort oldPort, ushort newPort)
        {
            // Does nothing when no thumbprint is saved. Otherwise the old port's binding is
            // removed before the new port is bound.
            if ((Settings.Default.CertificateThumbprint != null) && (Settings.Default.CertificateThumbprint != string.Empty))
            {
                removeCertBinding(oldPort);
                Certificate cert = new Certificate();
                cert.Thumbprint = Settings.Default.CertificateThumbprint;
                bindCertToPort(newPort, cert);
            }
        }
    }
}
