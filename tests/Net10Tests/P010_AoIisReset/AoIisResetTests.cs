using System;
using System.IO;
using Tests.Shared;
using Xunit;

namespace Tests.P010
{
    public class AoIisResetTests
    {
        [Theory]
        [InlineData("-start", "-start")]
        [InlineData("-STOP", "-stop")]
        [InlineData(null, "")]
        [InlineData("-restart", "")]
        public void IisResetGetsTheChosenArgument(string argument, string expected)
        {
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            string[] args = argument == null ? new string[0] : new[] { argument };
            try
            {
                var result = TestEnvironment.RunProgram("AoIisReset.dll", Path.GetTempPath(), info =>
                {
                    info.Environment["PATH"] = TestEnvironment.StubsBin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
                    info.Environment["STUBS_LOG"] = log;
                }, args);

                Assert.Equal(0, result.ExitCode);
                Assert.Equal(("iisreset.exe " + expected).TrimEnd(), File.ReadAllText(log).Trim());
            }
            finally
            {
                File.Delete(log);
            }
        }
    }
}
