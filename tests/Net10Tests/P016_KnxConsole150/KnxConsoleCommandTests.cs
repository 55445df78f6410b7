using Knx150ClientApi;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Tests.P016
{
    /// <summary>
    /// The console program as a user runs it: arguments and the commands typed at its prompt.
    /// </summary>
    [Collection("P016")]
    public class KnxConsoleCommandTests
    {
        private readonly KnxConsoleFixture fixture;

        public KnxConsoleCommandTests(KnxConsoleFixture fixture)
        {
            this.fixture = fixture;
        }

        private sealed class Console150 : IDisposable
        {
            internal readonly Process Process;
            private readonly BlockingCollection<string> lines = new BlockingCollection<string>();

            internal Console150(string home, params string[] args)
            {
                var psi = new ProcessStartInfo("dotnet")
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    WorkingDirectory = home
                };
                psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "KnxConsole150.dll"));
                foreach (string arg in args)
                {
                    psi.ArgumentList.Add(arg);
                }
                psi.Environment["XDG_DATA_HOME"] = Path.Combine(home, "data");
                psi.Environment["NETSH_LOG"] = Path.Combine(home, "netsh.log");
                psi.Environment["PATH"] = KnxConsoleFixture.StubsBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
                Process = Process.Start(psi);
                Process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
                Process.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
                Process.BeginOutputReadLine();
                Process.BeginErrorReadLine();
            }

            internal void Type(string command)
            {
                Process.StandardInput.WriteLine(command);
                Process.StandardInput.Flush();
            }

            internal bool WaitFor(string text, int seconds = 30)
            {
                DateTime end = DateTime.UtcNow.AddSeconds(seconds);
                while (DateTime.UtcNow < end)
                {
                    if (lines.TryTake(out string line, 200) && line.Contains(text))
                    {
                        return true;
                    }
                }
                return false;
            }

            public void Dispose()
            {
                if (!Process.HasExited)
                {
                    Process.Kill(true);
                }
                Process.Dispose();
            }
        }

        private string NewHome()
        {
            string home = Path.Combine(fixture.Home, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            return home;
        }

        [Fact]
        public void PortArgument_ReservesAndSavesThePort_ExitEndsBeforeTheLoop()
        {
            // A new user: the local data folder that holds user.config does not exist yet.
            string home = NewHome();
            Assert.False(Directory.Exists(Path.Combine(home, "data")));
            ushort port = KnxConsoleFixture.FreePort();
            using (var console = new Console150(home, "port=" + port, "exit"))
            {
                Assert.True(console.Process.WaitForExit(30000));
                Assert.Equal(0, console.Process.ExitCode);
            }
            Assert.Contains("netsh http add urlacl url=http://+:" + port + "/ user=Everyone", File.ReadAllLines(Path.Combine(home, "netsh.log")));
            string userConfig = Directory.GetFiles(Path.Combine(home, "data"), "user.config", SearchOption.AllDirectories).Single();
            Assert.Contains("<value>" + port + "</value>", File.ReadAllText(userConfig));
        }

        [Fact]
        public async Task StartRestartQuit_StartRestartAndEndTheGateway()
        {
            string home = NewHome();
            ushort port = KnxConsoleFixture.FreePort();
            using (var console = new Console150(home, "port=" + port))
            {
                Assert.True(console.WaitFor("Type 'start'"));
                console.Type("start");
                Assert.True(console.WaitFor("successfully started router connections"));
                await AssertServes(port);
                // The gateway has let the test client go before the next command.
                Assert.True(console.WaitFor("disconnected!"));

                console.Type("restart");
                Assert.True(console.WaitFor("successfully stopped all internal jobs"));
                Assert.True(console.WaitFor("successfully started router connections"));
                await AssertServes(port);
                Assert.True(console.WaitFor("disconnected!"));

                console.Type("quit");
                Assert.True(console.Process.WaitForExit(30000));
                Assert.Equal(0, console.Process.ExitCode);
            }
        }

        private static async Task AssertServes(ushort port)
        {
            using (var client = new TestClient())
            {
                await client.Socket.ConnectAsync(new Uri("ws://127.0.0.1:" + port + "/"), default);
                await client.Send(new Knx150ClientApi.Helper.MessageFactory().createConnect(KnxConsoleFixture.DefaultClient, KnxConsoleFixture.DefaultPassword));
                Assert.NotNull(await client.Receive(MessageTypes.ConnectResponse));
            }
        }
    }
}
