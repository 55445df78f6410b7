/*
 * Runs the program as a Windows service whose start, stop and shutdown events are passed to
 * Program.startService and Program.stopService, with a console message written around each.
 */
using System.ServiceProcess;
using KnxConsole150.Helper;
using System;

namespace KnxConsole150
{
    public class Service : ServiceBase
    {
        public Service()
        {
            ServiceName = StringDecryptor.Get(422666788);
            CanStop = true;
            CanShutdown = true;
        }

        protected override void OnShutdown()
        {
            ConsoleWrapper.WriteInformation(StringDecryptor.Get(422665852), ConsoleColor.White);
            Program.stopService();
            base.OnShutdown();
        }

        protected override void OnStart(string[] args)
        {
            ConsoleWrapper.WriteInformation(StringDecryptor.Get(422665901), ConsoleColor.White);
            // If startup reports failure, the service asks the service controller to stop it; the
            // closing message below is still written.
            if (!Program.startService())
            {
                Stop();
            }
            ConsoleWrapper.WriteInformation(StringDecryptor.Get(422665870), ConsoleColor.White);
        }

        protected override void OnStop()
        {
            ConsoleWrapper.WriteInformation(StringDecryptor.Get(422665877), ConsoleColor.White);
            Program.stopService();
            ConsoleWrapper.WriteInformation(StringDecryptor.Get(422665974), ConsoleColor.White);
        }
    }
}
