using System;
using System.Linq;
using System.Windows.Forms;
using ESFCSTATIONLib;
using Microsoft.Win32;
using Xunit;

namespace Tests.P002
{
    /// <summary>
    /// The station launcher's jobs through the real AppHost and MainForm, against the station runtime stand-in.
    /// </summary>
    public class LauncherTest : IDisposable
    {
        private readonly LauncherWindow window = new LauncherWindow();

        public void Dispose()
        {
            this.window.Dispose();
        }

        /// <summary>Chooses the project, the log project and short delays, and saves them.</summary>
        private void SaveChoice(string project, string logProject, int startDelay)
        {
            this.window.Choose("itemList", project);
            if (logProject != null)
            {
                this.window.Choose("secondaryItemList", logProject);
            }
            this.window.SetNumber("startDelayField", startDelay);
            this.window.SetNumber("stopDelayField", 1);
            this.window.SetNumber("retryCountField", 1);
            this.window.Click("saveButton");
        }

        [Fact]
        public void ConnectListsTheStationsProjects()
        {
            this.window.Start(false);

            Assert.Equal("Connected", this.window.State());
            Assert.Equal(new[] { "Archive 2025", "Plant North", "Plant South" }, this.window.Names("itemList"));
            // Only projects with the clock interface are log projects.
            Assert.Equal(new[] { "Archive 2025" }, this.window.Names("secondaryItemList"));
        }

        [Fact]
        public void ActivateStartsTheCatalogProgramsActivatesTheProjectThenStartsTheLogProgram()
        {
            this.window.Start(false);
            SaveChoice("Plant North", "Archive 2025", 0);

            this.window.Click("activateButton");
            LauncherWindow.WaitFor(() => this.window.Calls().Any(call => call.StartsWith("log ")));

            // The catalog's entry (archive, service program) starts the service program before activation.
            string[] calls = this.window.Calls();
            Assert.Equal(2, calls.Length);
            Assert.StartsWith("service ", calls[0]);
            Assert.True(LocalStation.Current.IsActive(LauncherWindow.PlantNorth));
            LauncherWindow.WaitFor(() => this.window.Status() == "Project active: Plant North");

            // A second click deactivates the project.
            this.window.Click("activateButton");
            Assert.False(LocalStation.Current.IsActive(LauncherWindow.PlantNorth));
            Assert.Equal("Project deactivated: Plant North", this.window.Status());
        }

        [Fact]
        public void WithoutTheStationRuntimeActivateStartsNothing()
        {
            this.window.StopRuntime();
            this.window.Start(false);
            SaveChoice("Plant North", "Archive 2025", 0);

            this.window.Click("activateButton");
            LauncherWindow.WaitFor(() => this.window.State() == "Project inactive");
            Assert.Empty(this.window.Calls());
            Assert.False(LocalStation.Current.IsActive(LauncherWindow.PlantNorth));
        }

        [Fact]
        public void SavedSettingsComeBackFromTheDatabaseAndResetDropsEdits()
        {
            this.window.Start(false);
            SaveChoice("Plant South", "Archive 2025", 7);
            Assert.False(this.window.Ui(() => this.window.Find<Button>("saveButton").Enabled));
            this.window.Close();

            this.window.Start(false);
            Assert.Equal("Plant South", this.window.Ui(() => this.window.Find<ComboBox>("itemList").Text));
            Assert.Equal("Archive 2025", this.window.Ui(() => this.window.Find<ComboBox>("secondaryItemList").Text));
            Assert.Equal(7m, this.window.Ui(() => this.window.Find<NumericUpDown>("startDelayField").Value));

            // An edit marks the settings modified; Reset shows the saved ones again.
            this.window.SetNumber("startDelayField", 9);
            this.window.Choose("itemList", "Plant North");
            Assert.True(this.window.Ui(() => this.window.Find<Button>("saveButton").Enabled));
            this.window.Click("resetButton");
            Assert.Equal(7m, this.window.Ui(() => this.window.Find<NumericUpDown>("startDelayField").Value));
            Assert.Equal("Plant South", this.window.Ui(() => this.window.Find<ComboBox>("itemList").Text));
            Assert.False(this.window.Ui(() => this.window.Find<Button>("resetButton").Enabled));
        }

        [Fact]
        public void AutoStartModeIsWrittenToTheRunKeyOrHandedToTheRegistrationTool()
        {
            string name = LauncherWindow.Key(-222780366);
            string autoStartSwitch = LauncherWindow.Key(-222780714);
            this.window.Start(false);

            this.window.Ui(() => this.window.Find<ComboBox>("autoStartModeList").SelectedItem = AutoStartRegistry.AutoStartMode.CurrentUser);
            this.window.Click("saveButton");
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(LauncherWindow.Key(-222789084)))
            {
                Assert.EndsWith(autoStartSwitch, (string)run.GetValue(name));
            }

            // For all users the registration tool is asked; the current user's entry goes.
            this.window.Ui(() => this.window.Find<ComboBox>("autoStartModeList").SelectedItem = AutoStartRegistry.AutoStartMode.LocalMachine);
            this.window.Click("saveButton");
            string call = Assert.Single(this.window.Calls());
            Assert.StartsWith("registration " + LauncherWindow.Key(-222788158) + LauncherWindow.Key(-222788118) + name, call);
            Assert.Contains(autoStartSwitch, call);
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(LauncherWindow.Key(-222789084)))
            {
                Assert.Null(run.GetValue(name));
            }
        }

        [Fact]
        public void ConnectDuringTheAutoStartCountdownCancelsTheStart()
        {
            this.window.Start(false);
            SaveChoice("Plant North", null, 30);
            this.window.Close();

            this.window.Start(true);
            Assert.Equal("Waiting", this.window.State());
            this.window.Click("connectButton");

            Assert.Equal("Connected to the station.", this.window.Status());
            System.Threading.Thread.Sleep(1500);
            Assert.NotEqual("Waiting", this.window.State());
            Assert.Empty(this.window.Calls());
            Assert.False(LocalStation.Current.IsActive(LauncherWindow.PlantNorth));
        }

        [Fact]
        public void MissingCatalogStartsNothingAndAProjectGoneFromTheStationIsNotActivated()
        {
            this.window.Start(false);
            SaveChoice("Plant South", null, 0);

            // Plant South's folder has no catalog.xml: nothing is started, the project is activated.
            this.window.Click("activateButton");
            LauncherWindow.WaitFor(() => LocalStation.Current.IsActive(LauncherWindow.PlantSouth));
            Assert.Empty(this.window.Calls());
            this.window.Click("activateButton");

            // The station no longer has the project: activation fails with the session's error (code 26).
            this.window.WriteStation(false);
            LocalStation.Reset();
            this.window.Click("activateButton");
            LauncherWindow.WaitFor(() => this.window.State() == "Project inactive" && this.window.Status().StartsWith("Error 26 "));
            Assert.Empty(this.window.Calls());
        }
    }
}
