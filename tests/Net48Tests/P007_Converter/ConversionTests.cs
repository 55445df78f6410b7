using System;
using System.IO;
using System.Linq;
using SyvoVo.Converter;
using Xunit;

namespace Tests.P007
{
    /// <summary>
    /// The template data a conversion needs, shipped in 007_SyvoVo/resources/templates: the template configuration and
    /// the three sets of template groups the converter validates before it renders (general, control and default).
    /// </summary>
    public class ConversionTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "p007c-" + Guid.NewGuid().ToString("N"));
        private static readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;

        public ConversionTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static void Copy(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        [Fact]
        public void Convert_TemplateWithWrongVersion_FailsValidationAndWritesNoSheet()
        {
            string templates = Path.Combine(dir, "templates");
            Copy(Path.Combine(baseDir, "resources", "templates"), templates);
            // A group of the last set checked (the default folder named by SheetConfig.xml): the configuration and every
            // group of the sets before it must pass for the validator to reach it.
            string broken = Path.Combine(templates, "sheets", "default", "Sheets", "Switch.stg");
            string[] lines = File.ReadAllLines(broken);
            lines[0] = lines[0].Replace(" 1.0", " 0.9");
            File.WriteAllLines(broken, lines);
            Settings settings = new Settings();
            settings.InputFile = new FileInfo(Path.Combine(dir, "project.zip"));
            settings.OutputDirectory = new DirectoryInfo(Path.Combine(dir, "out"));
            settings.TemplateDirectory = new DirectoryInfo(Path.Combine(templates, "sheets"));
            settings.ControlTemplateDirectory = new DirectoryInfo(Path.Combine(templates, "controls"));
            settings.SymConDirectory = new DirectoryInfo(Path.Combine(baseDir, "resources", "symcons"));

            ConverterResult result = new Converter(settings).Convert();

            ConverterError error = Assert.Single(result.Errors);
            Assert.Equal(ConverterError.ERROR_TEMPLATE_HAS_WRONG_VERSION_ARG0_NAME_ARG1_NEEDVERSION, error.ErrorCode);
            Assert.Contains(broken, error.Message);
            Assert.Equal(0, result.GeneratedSheets);
            Assert.False(Directory.Exists(settings.OutputDirectory.FullName));
        }
    }
}
