using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BelviVel;
using Ionic.Zip;
using SyvoVo.Converter;
using GuiProgram = SyvoVo.Converter.GuiApplication.Program;
using Xunit;

namespace Tests.P006
{
    /// <summary>
    /// The conversion dialog's choices and its conversion through a real ConverterView (needs an X
    /// display, e.g. xvfb-run).
    /// </summary>
    public class ConverterViewTest : IDisposable
    {
        private readonly string root;
        private readonly string projects;
        private readonly string output;

        public ConverterViewTest()
        {
            this.root = Path.Combine(Path.GetTempPath(), "p006-view-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(this.root, "resources", "templates", "sheets", "default"));
            Directory.CreateDirectory(Path.Combine(this.root, "resources", "templates", "controls"));
            Directory.CreateDirectory(Path.Combine(this.root, "other", "a", "b"));
            Directory.CreateDirectory(Path.Combine(this.root, "other", "empty"));
            File.WriteAllText(Path.Combine(this.root, "resources", "templates", "sheets", "SheetConfig.xml"),
                "<SheetTemplate Version=\"1.0\"><GenerateSheetList Folder=\"default\" /></SheetTemplate>");
            this.projects = Path.Combine(this.root, "projects");
            this.output = Path.Combine(this.root, "output");
            Directory.CreateDirectory(this.projects);
            Directory.CreateDirectory(Path.Combine(this.output, "site"));
            File.WriteAllText(Path.Combine(this.projects, "demo.zip"), string.Empty);
        }

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void SelectionChainDecidesWhenTheViewIsReadyToConvert()
        {
            ConverterState state = GuiProgram.CreateState(this.projects, this.output, this.root);
            List<ConverterView.ViewState> changes = new List<ConverterView.ViewState>();
            using (ConverterView view = new ConverterView(state))
            {
                view.StateChanged += (sender, viewState) => changes.Add(viewState);
                view.Show();

                // The start selects the levels of the converter's default ./resources/templates/sheets
                // and the view reads that folder's template configuration.
                Assert.Equal("resources", state.GetSelectedDefinition().GetName());
                Assert.Equal("templates", state.GetSelectedChild().GetName());
                Assert.Equal("sheets", state.GetSelectedGrandchild().GetName());
                Assert.Equal("default", state.GetSheetTemplate().Folder);

                view.ChooseCandidate(state.GetCandidates()[0].GetId());
                Assert.Equal(Path.Combine(this.projects, "demo.zip"), state.GetSourceName());
                Assert.False(state.IsReadyToConvert());
                view.ChooseEntry(state.GetEntries()[1].GetId());
                Assert.Equal(ConverterView.ViewState.Ready, view.GetViewState());

                // Another definition: the lower levels fall back to its first folders.
                view.ChooseDefinition("other");
                Assert.Equal("a", state.GetSelectedChild().GetName());
                Assert.Equal("b", state.GetSelectedGrandchild().GetName());
                // A second level without folders leaves no third level.
                view.ChooseChild("empty");
                Assert.Null(state.GetSelectedGrandchild());
                Assert.Equal(ConverterView.ViewState.NotReady, view.GetViewState());
                // Back: "empty" is not under "resources", so the first child and its first child are taken.
                view.ChooseDefinition("resources");
                Assert.Equal("templates", state.GetSelectedChild().GetName());
                Assert.Equal("controls", state.GetSelectedGrandchild().GetName());
                Assert.Null(state.GetSheetTemplate());
                Assert.Equal(ConverterView.ViewState.Ready, view.GetViewState());
                view.Close();
            }

            Assert.Equal("NotReady Ready NotReady Ready Hidden", string.Join(" ", changes));

            // Detached: a project file alone, without a listed project or output folder.
            ConverterState detached = GuiProgram.CreateState(this.projects, this.output, this.root);
            using (ConverterView view = new ConverterView(detached))
            {
                view.Show();
                view.ChooseSourceName(Path.Combine(this.root, "elsewhere.zip"));
                Assert.False(detached.IsReadyToConvert());
                view.ChooseDetached(true);
                Assert.Equal(ConverterView.ViewState.Ready, view.GetViewState());
            }
        }

        [Fact]
        public void ConversionStartedFromTheViewRunsTheConverterWithTheChosenTemplates()
        {
            this.MakeArchive(Path.Combine(this.projects, "demo.zip"));
            // The program's folder holds the converter's resources/templates/sheets, as in the start.
            ConverterState state = GuiProgram.CreateState(this.projects, this.output, AppDomain.CurrentDomain.BaseDirectory);
            using (ConverterView view = new ConverterView(state))
            {
                view.Show();
                view.ChooseCandidate(state.GetCandidates()[0].GetId());
                view.ChooseEntry(state.GetEntries()[0].GetId());
                Assert.Equal(ConverterView.ViewState.Ready, view.GetViewState());

                // The converter stops while it registers its renderers: their template groups are named by hidden
                // strings, which lack the .stg ending StringTemplate requires. It got there with the chosen templates,
                // and the dialog shows that in its status line and stays ready.
                Assert.Null(view.RunConversion());

                Assert.StartsWith("Conversion stopped: ", state.GetStatusMessage());
                Assert.Contains(state.GetSelectedGrandchild().GetPath(), state.GetStatusMessage());
                Assert.Contains(".stg", state.GetStatusMessage());
                Assert.False(state.GetIsBusy());
                Assert.Equal(ConverterView.ViewState.Ready, view.GetViewState());
                Assert.False(Directory.Exists(Path.Combine(this.output, "s47989092")));
            }
        }

        /// <summary>
        /// A project archive as the converter reads it: the project written by 009's writer, zipped
        /// with WinZip AES-256 under the password and inner file name of the hidden-string lookup.
        /// </summary>
        private void MakeArchive(string archive)
        {
            EldalorDocProject project = new EldalorDocProject("Demo");
            EldalorDocBuilding building = new EldalorDocBuilding("Main house", project);
            project.Add(building);
            EldalorDocLevel level = new EldalorDocLevel("Ground floor", building);
            building.Add(level);
            level.Add(new EldalorDocRoom("Kitchen", level));
            string projectFile = Path.Combine(this.root, "project.tmp");
            Assert.True(new EldalorDocXmlWriter(projectFile, project).WriteDocument());
            using (ZipFile zip = new ZipFile())
            {
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                zip.Password = Lookup(48003150);
                zip.AddEntry(Lookup(48003177), File.ReadAllBytes(projectFile));
                zip.Save(archive);
            }
        }

        private static string Lookup(int id)
        {
            Type lookup = typeof(Converter).Assembly.GetType("StringResources");
            return (string)lookup.GetMethod("GetString", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { id });
        }
    }
}
