/*
 * Command-line entry point that takes the template path and the web.config path as its first two
 * arguments and runs the converter. Otherwise it prints usage help.
 */
using System;
using System.Text;

namespace WebConfigConverter
{
    class Program
    {
        /// <summary>
        /// The exit code is 0 on success and also when help is shown. It is -1 after any exception,
        /// whose message is printed. Arguments after the second are ignored.
        /// </summary>
        static int Main(string[] args)
        {
            int iRetVal = 0;

            if(args != null)
            {
                string arg0 = null;
                string arg1 = null;

                // With fewer than two arguments both values stay null, so the help branch runs.
                if (args != null && args.Length >= 2)
                {
                    arg0 = args[0];
                    arg1 = args[1];
                }

                if (arg0 != null && arg1 != null)
                {
                    Converter conv = new Converter();

                    try
                    {
                        conv.Convert(arg0, arg1);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        iRetVal = -1;
                    }
                }
                else
                {
                    _ShowHelp();
                }
            }
            else
            {
                _ShowHelp();
            }
            return iRetVal;
        }

        static void _ShowHelp()
        {
            Console.WriteLine("To use this tool, it needs to be called with two parameters.");
            Console.WriteLine("Your call should look like this:");
            Console.WriteLine("WebConfigConverter.exe <PATH_TO_TEMPLATE_FILE> <PATH_TO_WEB_CONFIG>");
            Console.WriteLine("Then the tool will try to update the app settings, if the webconfig is older than 4.3.");
        }
    }
}
