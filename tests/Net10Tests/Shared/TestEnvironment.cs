using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Tests.Shared
{
    /// <summary>
    /// Where the repository lies, free loopback ports and started programs, for the tests of every part.
    /// </summary>
    public static class TestEnvironment
    {
        public static string RepositoryRoot
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "BuildingAutomation.sln")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return dir;
            }
        }

        public static string StubsBin
        {
            get { return Path.Combine(RepositoryRoot, "stubs", "bin"); }
        }

        public static int FreeTcpPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Runs a program of the test output folder (its dll) with dotnet and returns exit code and output.
        /// </summary>
        public static (int ExitCode, string Output) RunProgram(string dllName, string workingDirectory, Action<ProcessStartInfo> setup, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = workingDirectory,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                UseShellExecute = false
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, dllName));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            setup?.Invoke(info);
            using (Process process = Process.Start(info))
            {
                var stdout = process.StandardOutput.ReadToEndAsync();
                var stderr = process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(60000))
                {
                    process.Kill(true);
                    throw new TimeoutException(dllName + " did not end");
                }
                return (process.ExitCode, stdout.Result + stderr.Result);
            }
        }
    }
}
