using System;
using System.IO;

namespace SyvoVo.Converter
{
    /// <summary>
    /// Command-line start of the converter: fills Settings from the arguments, runs the conversion
    /// (or with -load only reads the project and the schemas) and prints the result. Exit code 1
    /// when the result holds an error (warnings alone do not count), 2 on wrong arguments.
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: SyvoVoConverter -in <project archive> [-out <dir>] [-templates <dir>] [-controls <dir>] [-symcons <dir>]\n" +
            "       [-schemas <dir>] [-processmodel <file>] [-prefix <text>] [-start <name>] [-domid <id>]\n" +
            "       [-levels] [-controlgroups] [-buildinglist] [-overwrite] [-clear] [-verbose] [-load]";

        public static int Main(string[] args)
        {
            Settings settings = new Settings();
            settings.SheetPrefix = string.Empty;
            settings.OutputDirectory = new DirectoryInfo(".");
            bool loadOnly = false;

            for (int i = 0; i < args.Length; i++)
            {
                string option = args[i];
                bool hasValue = i + 1 < args.Length;
                switch (option)
                {
                    case "-levels": settings.GenerateLevelSheets = true; continue;
                    case "-controlgroups": settings.GenerateControlGroups = true; continue;
                    case "-buildinglist": settings.ForceGenerateBuildingListSheet = true; continue;
                    case "-overwrite": settings.OverwriteManualChanges = true; continue;
                    case "-clear": settings.ClearOutputDirectory = true; continue;
                    case "-verbose": settings.Verbose = true; continue;
                    case "-load": loadOnly = true; continue;
                }
                if (!hasValue)
                {
                    Console.Error.WriteLine(Usage);
                    return 2;
                }
                string value = args[++i];
                switch (option)
                {
                    case "-in": settings.InputFile = new FileInfo(value); break;
                    case "-out": settings.OutputDirectory = new DirectoryInfo(value); break;
                    case "-templates": settings.TemplateDirectory = new DirectoryInfo(value); break;
                    case "-controls": settings.ControlTemplateDirectory = new DirectoryInfo(value); break;
                    case "-symcons": settings.SymConDirectory = new DirectoryInfo(value); break;
                    case "-schemas": settings.InputSchemaPath = new DirectoryInfo(value); break;
                    case "-processmodel": settings.ProcessModelFile = new FileInfo(value); break;
                    case "-prefix": settings.SheetPrefix = value; break;
                    case "-start": settings.StartSheetName = value; break;
                    case "-domid": settings.DomId = value; break;
                    default:
                        Console.Error.WriteLine(Usage);
                        return 2;
                }
            }
            if (settings.InputFile == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            if (settings.Verbose)
            {
                log4net.Config.BasicConfigurator.Configure();
            }

            Converter converter = new Converter(settings, loadOnly);
            ConverterResult result = loadOnly ? converter.LoadNavProjectAndSchemas() : converter.Convert();

            if (loadOnly && converter.NavProject != null)
            {
                Console.WriteLine("Project: " + converter.NavProject.Info.Name + ", buildings: " + converter.NavProject.Children.Count);
            }
            Console.WriteLine("Generated sheets: " + result.GeneratedSheets);
            Console.WriteLine("Generated sheets with errors: " + result.GeneratedSheetsWithErrors);
            Console.WriteLine("Sheets not generated because of errors: " + result.NotGeneratedSheetsBecauseOfErrors);
            Console.WriteLine("Symbolic connections resolved: " + result.SymbolicConnectionsResolved);
            Console.WriteLine("Symbolic connections not resolved: " + result.SymbolicConnectionsNotResolved);

            int errors = 0;
            foreach (ConverterError error in result.Errors)
            {
                bool warning = error.ErrorCode >= ConverterError.WARNING_PROJECT_HAS_NO_BUILDINGS_ARG0_NAME;
                if (!warning)
                {
                    errors++;
                }
                Console.WriteLine((warning ? "Warning: " : "") + error.Message
                    + (error.InnerException != null ? " (" + error.InnerException.Message + ")" : ""));
            }
            Console.WriteLine("Errors: " + errors + ", warnings: " + (result.Errors.Count - errors));
            return errors > 0 ? 1 : 0;
        }
    }
}
