using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tests.Shared;
using Xunit;

namespace Tests.P017
{
    public class WebConfigConverterTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "webconfig-" + Guid.NewGuid());

        public WebConfigConverterTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string Write(string name, string xml)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void OldAppSettingsAreMergedIntoTemplateOverTheOldFile()
        {
            string template = Write("template.config", "<configuration><appSettings><add key=\"RemoteAccessURL\" value=\"new\" /></appSettings><system.web /></configuration>");
            string old = Write("web.config", "<configuration><appSettings><add key=\"Db\" value=\"server1\" /><add key=\"Mode\" value=\"2\" /></appSettings></configuration>");

            var result = TestEnvironment.RunProgram("WebConfigConverter.dll", folder, null, template, old);

            Assert.Equal(0, result.ExitCode);
            XDocument merged = XDocument.Load(old);
            Assert.Equal(new[] { "RemoteAccessURL", "Db", "Mode" }, merged.Descendants("add").Select(a => (string)a.Attribute("key")));
            Assert.NotNull(merged.Root.Element("system.web"));
            Assert.DoesNotContain("Db", File.ReadAllText(template));
        }

        [Fact]
        public void ConfigWithTheRemoteAccessSettingIsLeftAsItIs()
        {
            string template = Write("template.config", "<configuration><appSettings><add key=\"RemoteAccessURL\" value=\"new\" /></appSettings></configuration>");
            string config = "<configuration><appSettings><add key=\"RemoteAccessURL\" value=\"mine\" /><add key=\"Db\" value=\"server1\" /></appSettings></configuration>";
            string old = Write("web.config", config);

            var result = TestEnvironment.RunProgram("WebConfigConverter.dll", folder, null, template, old);

            Assert.Equal(0, result.ExitCode);
            Assert.Equal(config, File.ReadAllText(old));
        }

        [Fact]
        public void FileWithoutAppSettingsIsReported()
        {
            string template = Write("template.config", "<configuration><appSettings /></configuration>");
            string old = Write("web.config", "<configuration><system.web /></configuration>");

            var result = TestEnvironment.RunProgram("WebConfigConverter.dll", folder, null, template, old);

            Assert.Equal(255, result.ExitCode);
            Assert.Contains("No AppSettings in document: " + old, result.Output);
            Assert.Equal("<configuration><system.web /></configuration>", File.ReadAllText(old));
        }

        [Fact]
        public void FewerThanTwoArgumentsShowHelp()
        {
            var result = TestEnvironment.RunProgram("WebConfigConverter.dll", folder, null, "only-one");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("needs to be called with two parameters", result.Output);
        }
    }
}
