using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using log4net;
using log4net.Config;


namespace SyvoVo.Converter.GuiApplication
{
    /// <summary>
    /// Start of the conversion dialog:
    /// SyvoVo.Converter.GuiApplication.exe [projects folder [output folder]]
    /// The projects folder (default ./projects) lists the project files to convert, the output
    /// folder (default ./output) and its subfolders are where sheets can go, and the template
    /// folders are the folder tree under the working directory, preselected where the converter's
    /// default sheet template folder (./resources/templates/sheets) lies.
    /// </summary>
    public static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Program));

        [STAThread]
        public static int Main(string[] args)
        {
            XmlConfigurator.Configure();

            string projectsFolder = args.Length > 0 ? args[0] : "projects";
            string outputFolder = args.Length > 1 ? args[1] : "output";
            ConverterState state = CreateState(projectsFolder, outputFolder, Directory.GetCurrentDirectory());

            Application.EnableVisualStyles();
            using (ConverterView view = new ConverterView(state))
            {
                view.StateChanged += (sender, viewState) => log.Info("Dialog: " + viewState);
                view.StatusChanged += (sender, statusMessage) =>
                {
                    if (!string.IsNullOrEmpty(statusMessage))
                    {
                        log.Info(statusMessage);
                    }
                };
                Application.Run(view);
            }

            return 0;
        }

        /// <summary>
        /// Creates the dialog's state: the project files of the projects folder as candidates, the
        /// output folder and its subfolders as entries, the folders under the template root as
        /// the directory tree, with the levels of the default sheet template folder selected.
        /// </summary>
        public static ConverterState CreateState(string projectsFolder, string outputFolder, string templateRoot)
        {
            ConverterState state = new ConverterState();

            List<NamedLocation> candidates = new List<NamedLocation>();
            if (Directory.Exists(projectsFolder))
            {
                foreach (FileInfo file in new DirectoryInfo(projectsFolder).GetFiles().OrderBy(item => item.Name, StringComparer.Ordinal))
                {
                    candidates.Add(new NamedLocation(Guid.NewGuid(), file.Name, file.FullName));
                }
            }

            List<NamedLocation> entries = new List<NamedLocation>();
            DirectoryInfo output = new DirectoryInfo(outputFolder);
            entries.Add(new NamedLocation(Guid.NewGuid(), output.Name, output.FullName));
            if (output.Exists)
            {
                foreach (DirectoryInfo folder in output.GetDirectories().OrderBy(item => item.Name, StringComparer.Ordinal))
                {
                    entries.Add(new NamedLocation(Guid.NewGuid(), Path.Combine(output.Name, folder.Name), folder.FullName));
                }
            }

            state.SetCandidates(candidates);
            state.SetEntries(entries);
            state.SetEntryLookup(new DirectoryNode(templateRoot).GetChildren());

            DirectoryInfo sheetTemplates = new Settings().TemplateDirectory;
            state.SelectDefinitionByName(sheetTemplates.Parent.Parent.Name);
            state.SelectChildByName(sheetTemplates.Parent.Name);
            state.SelectGrandchildByName(sheetTemplates.Name);
            return state;
        }
    }
}
