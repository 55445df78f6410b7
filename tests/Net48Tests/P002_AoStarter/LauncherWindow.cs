using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ESFCSTATIONLib;
using Microsoft.Win32;
using Xunit;

namespace Tests.P002
{
    /// <summary>
    /// A station, its projects, the launcher's machine settings and the companion programs (recording scripts)
    /// in a temporary folder, and the real launcher window (AppHost.Run on a UI thread; needs an X display).
    /// The launcher's Mono registry: LocalMachine under MONO_REGISTRY_PATH, CurrentUser under HOME; the keys
    /// written here are removed at the end.
    /// </summary>
    internal sealed class LauncherWindow : IDisposable
    {
        public static readonly Guid PlantNorth = new Guid("6f1c2a80-1b2d-4c3e-8f40-5a6b7c8d9e01");
        public static readonly Guid PlantSouth = new Guid("6f1c2a80-1b2d-4c3e-8f40-5a6b7c8d9e02");
        public static readonly Guid Archive = new Guid("6f1c2a80-1b2d-4c3e-8f40-5a6b7c8d9e03");

        private static readonly MethodInfo lookup = typeof(AppHost).Assembly.GetType("StringDecoder")
            .GetMethod("Lookup", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);

        private static readonly int[] programs = { -222787607, -222787628, -222788577, -222780856, -222788440 };
        private static readonly string[] roles = { "service", "viewer", "editor", "log", "client" };

        public readonly string Root;
        public MainForm Form;
        private Thread thread;
        private Process runtime;

        public LauncherWindow()
        {
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "p002-registry"));
            }
            this.Root = Path.Combine(Path.GetTempPath(), "p002-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(this.Root, "bin");
            Directory.CreateDirectory(bin);
            Directory.CreateDirectory(Path.Combine(this.Root, "data"));
            Directory.CreateDirectory(Path.Combine(this.Root, "North"));
            Directory.CreateDirectory(Path.Combine(this.Root, "South"));
            WriteStation(true);
            File.WriteAllText(Path.Combine(this.Root, "North", "catalog.xml"),
                "<catalog><cfg><sh parentFolder=\"" + Archive + "\" remoteFolder=\"" + AppPaths.ServiceGuid + "\" /></cfg></catalog>");
            Environment.SetEnvironmentVariable("ESFC_STATION_PROJECTS", Path.Combine(this.Root, "station.txt"));
            LocalStation.Reset();

            using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(Key(-222788956)))
            {
                settings.SetValue(Key(-222788336), Path.Combine(this.Root, "data"));
                settings.SetValue(Key(-222788250), bin);
                settings.SetValue(Key(-222788228), Path.Combine(this.Root, "help"));
            }
            for (int i = 0; i < programs.Length; i++)
            {
                using (RegistryKey path = Registry.LocalMachine.CreateSubKey(ProgramKey(programs[i])))
                {
                    path.SetValue(Key(-222788284), WriteProgram(roles[i] + ".sh", roles[i]));
                }
            }
            WriteProgram(Key(-222788213), "registration");
            Registry.CurrentUser.CreateSubKey(Key(-222789084)).Close();
            StartRuntime();
        }

        /// <summary>
        /// Starts the station runtime's process: a copy of sleep under the runtime's process name, which the
        /// launcher looks for before it activates.
        /// </summary>
        private void StartRuntime()
        {
            string file = Path.Combine(this.Root, "bin", Key(-222779941));
            File.Copy("/bin/sleep", file, true);
            this.runtime = Process.Start(file, "600");
        }

        public void StopRuntime()
        {
            this.runtime.Kill();
            this.runtime.WaitForExit();
        }

        /// <summary>The launcher's key for a hidden string (the stand-in's).</summary>
        public static string Key(int id)
        {
            return (string)lookup.Invoke(null, new object[] { id });
        }

        private static string ProgramKey(int program)
        {
            return Key(-222788367) + Key(program) + Key(-222788239);
        }

        /// <summary>Writes the station file: two plants and a clock project; without South when it is gone.</summary>
        public void WriteStation(bool withSouth)
        {
            File.WriteAllText(Path.Combine(this.Root, "station.txt"),
                PlantNorth + "|Plant North|North|\n"
                + (withSouth ? PlantSouth + "|Plant South|South|\n" : string.Empty)
                + Archive + "|Archive 2025|Archive|clock\n");
        }

        private string WriteProgram(string fileName, string role)
        {
            string file = Path.Combine(this.Root, "bin", fileName);
            File.WriteAllText(file, "#!/bin/sh\necho \"" + role + " $*\" >> \"" + Path.Combine(this.Root, "calls.log") + "\"\n");
            Process.Start("chmod", "+x \"" + file + "\"").WaitForExit();
            return file;
        }

        /// <summary>The programs started so far, one "role arguments" line each.</summary>
        public string[] Calls()
        {
            string file = Path.Combine(this.Root, "calls.log");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        /// <summary>Starts the launcher and waits until its window has loaded the session.</summary>
        public void Start(bool autoStart)
        {
            this.thread = new Thread(() => new AppHost(autoStart).Run());
            this.thread.SetApartmentState(ApartmentState.STA);
            this.thread.IsBackground = true;
            this.thread.Start();
            WaitFor(() => (this.Form = Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.IsHandleCreated)) != null);
            WaitFor(() => State() != string.Empty && State() != "Connecting");
        }

        public void Close()
        {
            Ui(() => this.Form.Close());
            Assert.True(this.thread.Join(20000));
        }

        public T Ui<T>(Func<T> read)
        {
            return (T)this.Form.Invoke(read);
        }

        public void Ui(Action action)
        {
            this.Form.Invoke(action);
        }

        public T Find<T>(string name) where T : Control
        {
            return (T)this.Form.Controls.Find(name, true)[0];
        }

        public string State()
        {
            return Ui(() => Find<Label>("stateLabel").Text);
        }

        public string Status()
        {
            return Ui(() => Find<Label>("statusLine").Text);
        }

        public string[] Names(string list)
        {
            return Ui(() => Find<ComboBox>(list).Items.Cast<object>().Select(item => item.ToString()).ToArray());
        }

        public void Choose(string list, string name)
        {
            Ui(() =>
            {
                ComboBox box = Find<ComboBox>(list);
                box.SelectedItem = box.Items.Cast<object>().First(item => item.ToString() == name);
            });
        }

        public void SetNumber(string field, int value)
        {
            Ui(() => Find<NumericUpDown>(field).Value = value);
        }

        public void Click(string button)
        {
            Ui(() => Find<Button>(button).PerformClick());
        }

        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 30000, "timed out");
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            if (this.thread != null && this.thread.IsAlive && this.Form != null)
            {
                Close();
            }
            if (!this.runtime.HasExited)
            {
                StopRuntime();
            }
            Registry.CurrentUser.DeleteSubKeyTree(AutoStartRegistry.BuildKeyPath(Key(-222780366)), false);
            Registry.CurrentUser.DeleteSubKeyTree(Key(-222789084), false);
            Registry.LocalMachine.DeleteSubKeyTree(Key(-222788956), false);
            foreach (int program in programs)
            {
                Registry.LocalMachine.DeleteSubKeyTree(ProgramKey(program), false);
            }
            Directory.Delete(this.Root, true);
        }
    }
}
