using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BelviVel;
using Ionic.Zip;
using SyvoVo.Converter;
using Vis.Lotse.SymConSchemas;
using Xunit;

namespace Tests.P007
{
    /// <summary>
    /// The converter's project loading (007) and its command-line start (012). Project archives are
    /// made here: the project written by 009's writer, zipped with WinZip AES-256 under the password
    /// and inner file name the hidden-string lookup gives.
    /// </summary>
    public class ConverterTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "p007-" + Guid.NewGuid().ToString("N"));
        private static readonly string baseDir = AppDomain.CurrentDomain.BaseDirectory;

        public ConverterTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static string Lookup(int id)
        {
            Type lookup = typeof(Converter).Assembly.GetType("StringResources");
            return (string)lookup.GetMethod("GetString", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { id });
        }

        private string MakeArchive(string password, EncryptionAlgorithm encryption)
        {
            EldalorDocProject project = new EldalorDocProject("Demo");
            EldalorDocBuilding building = new EldalorDocBuilding("Main house", project);
            project.Add(building);
            EldalorDocLevel level = new EldalorDocLevel("Ground floor", building);
            building.Add(level);
            level.Add(new EldalorDocRoom("Kitchen", level));
            string projectFile = Path.Combine(dir, "project.tmp");
            Assert.True(new EldalorDocXmlWriter(projectFile, project).WriteDocument());

            string archive = Path.Combine(dir, "demo.zip");
            using (ZipFile zip = new ZipFile())
            {
                zip.Encryption = encryption;
                zip.Password = password;
                zip.AddEntry(Lookup(48003177), File.ReadAllBytes(projectFile));
                zip.Save(archive);
            }
            return archive;
        }

        private Settings MakeSettings(string archive)
        {
            Settings settings = new Settings();
            settings.InputFile = new FileInfo(archive);
            settings.InputSchemaPath = new DirectoryInfo(baseDir);
            settings.SymConDirectory = new DirectoryInfo(Path.Combine(baseDir, "resources", "symcons"));
            settings.OutputDirectory = new DirectoryInfo(dir);
            settings.SheetPrefix = string.Empty;
            return settings;
        }

        [Fact]
        public void LoadNavProjectAndSchemas_ReadsTheProjectOfAnEncryptedArchive()
        {
            string archive = MakeArchive(Lookup(48003150), EncryptionAlgorithm.WinZipAes256);
            Converter converter = new Converter(MakeSettings(archive), true);

            ConverterResult result = converter.LoadNavProjectAndSchemas();

            Assert.Empty(result.Errors.Select(e => e.Message));
            EldalorDocBuilding building = Assert.IsType<EldalorDocBuilding>(Assert.Single(converter.NavProject.Children));
            Assert.Equal("Main house", building.Name);
            EldalorDocLevel level = Assert.IsType<EldalorDocLevel>(Assert.Single(building.Children));
            Assert.Equal("Kitchen", Assert.Single(level.Children).Name);
            Assert.NotEmpty(converter.SymConSchemaPool.GetSchemas(SymConSchemaPool.e_GeneralSchema));
        }

        [Theory]
        [InlineData("not the password", EncryptionAlgorithm.WinZipAes256)]
        [InlineData(null, EncryptionAlgorithm.None)]
        public void LoadNavProjectAndSchemas_ArchiveNotOpenedByThePassword_IsNoProject(string password, EncryptionAlgorithm encryption)
        {
            string archive = MakeArchive(password, encryption);
            Converter converter = new Converter(MakeSettings(archive), true);

            ConverterResult result = converter.LoadNavProjectAndSchemas();

            ConverterError error = Assert.Single(result.Errors);
            Assert.Equal(ConverterError.ERROR_FILE_IS_NO_NAVIGATOR_PROJECT_ARG0_FILE, error.ErrorCode);
            Assert.Contains(archive, error.Message);
            Assert.Null(converter.NavProject);
        }

        [Fact]
        public void Start_WithMissingInputFile_ReportsTheConverterErrorAndFails()
        {
            string missing = Path.Combine(dir, "missing.zip");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            int exitCode;
            Console.SetOut(output);
            try
            {
                exitCode = Program.Main(new string[] { "-load", "-in", missing, "-schemas", baseDir,
                    "-symcons", Path.Combine(baseDir, "resources", "symcons"), "-out", dir });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Equal(1, exitCode);
            string expected = new ConverterError(ConverterError.ERROR_WHILE_UNZIPPING_ARG0_ZIPFILE_ARG1_TARGET, missing, "").Message;
            Assert.Contains(expected.Substring(0, expected.Length - 4), output.ToString());
            Assert.Contains("Errors: 1, warnings: 0", output.ToString());
        }

        [Theory]
        [InlineData("<GenerateSheetList Folder=\"basic\" />", "basic", 0)]
        [InlineData("", "default", 1)]
        public void SheetTemplateConfLoader_NeedsTheGenerateSheetListElement(string element, string folder, int errorCount)
        {
            string file = Path.Combine(dir, "SheetConfig.xml");
            File.WriteAllText(file, "<SheetTemplate Version=\"1.0\" RelTargetSheetXmlName=\"page.xml\">" + element + "</SheetTemplate>");
            var errors = new System.Collections.Generic.List<ConverterError>();

            SheetTemplateConf conf = new SheetTemplateConfLoader(file, errors).Load();

            Assert.Equal(errorCount, errors.Count);
            Assert.True(errors.All(e => e.ErrorCode == ConverterError.ERROR_XML_MISSING_ELEMENT_ARG0_FILE_ARG1_ELEMENT && e.Message.Contains("GenerateSheetList")));
            Assert.Equal(folder, conf.Folder);
            Assert.Equal("page.xml", conf.TargetSheetXmlName);
        }
    }
}
