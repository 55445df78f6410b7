using System;
using System.Security.Cryptography.X509Certificates;

namespace CertificateInstaller
{
    internal class Program
    {
        #region PrivateMethods

        private static String m_CertPath;
        private static StoreName m_Store;
        private static Boolean m_Result = false;
        private static Boolean m_CertExists = false;
        private static String m_Password;

        private static void Main(String[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Please enter the certificate path as an argument.");
                Console.WriteLine("Usage: CertificateInstaller.exe --file <certPath>");
                Console.ReadKey();
                Environment.Exit(-1);
            }
            else
            {
                // Root is used unless --store is given as "my" or "root". Any other value keeps
                // the previous choice.
                m_Store = StoreName.Root; // set default valie
                for (Int32 i = 0; i < args.Length; i++)
                {
                    // Each flag reads the next argument as its value, so a flag given last runs
                    // past the end of args and throws.
                    if (args[i].ToString().ToLower() == "--file")
                    {
                        m_CertPath = args[i + 1].ToString();
                    }
                    else if(args[i].ToString().ToLower() == "--store")
                    {
                        string storename = args[i + 1].ToString();
                        if(storename.ToLower() == "my")
                        {
                            m_Store = StoreName.My;
                        }
                        else if(storename.ToLower() == "root")
                        {
                            m_Store = StoreName.Root;
                        }
                    }
                    else if(args[i].ToString().ToLower() == "--password")
                    {
                        m_Password = args[i + 1].ToString();
                    }
                }
            }
            if (!String.IsNullOrWhiteSpace(m_CertPath))
            {
                X509Certificate2 certificate = null;
                if (m_Password == null)
                {
                    certificate = new X509Certificate2(m_CertPath);
                }
                else
                {
                    // Keys from a password-protected file are persisted in the machine key store,
                    // so the private key outlives this process and is usable by other accounts.
                    // Without these flags the imported key would be temporary.
                    certificate = new X509Certificate2(m_CertPath, m_Password,X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.MachineKeySet);
                }
                
                // Writing to a LocalMachine store needs administrator rights, or Open throws.
                X509Store store = new X509Store(m_Store, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadWrite);
                if (!IsCertificateInstalled(certificate, store))
                {
                    m_Result = InstallCertificate(certificate, store);
                }
                else 
                {
                    m_CertExists = true;
                }
                store.Close();
            }
            if (m_Result)
            {
                Console.WriteLine("Certificate successfully installed.");
                Environment.Exit(0);
            }
            else
            {
                // An existing certificate exits with 0, the same code as a new install, so callers
                // cannot tell the two apart by exit code.
                if (m_CertExists && m_Result == false)
                {
                    Console.WriteLine("Certificate already exists!");
                    Environment.Exit(0);
                }
                // This is also reached when --file is absent or blank, because no store is opened
                // and nothing is attempted.
                Console.WriteLine("Could not install certificate.");
                Environment.Exit(-1);
            }
        }

        private static Boolean InstallCertificate(X509Certificate2 certificate, X509Store store)
        {
            Boolean result = false;
            try
            {
                store.Add(certificate);
                result = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        private static Boolean IsCertificateInstalled(X509Certificate2 certificate, X509Store store)
        {
            Boolean result = false;
            try
            {
                // The match is by thumbprint with validOnly false, so an expired or untrusted copy
                // still counts as installed and is not added again.
                X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false);
                if (certs != null && certs.Count > 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        #endregion
    }
}
