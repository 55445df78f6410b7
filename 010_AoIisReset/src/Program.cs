/*
 * Runs iisreset.exe, passing on -start or -stop when that is the only argument, waits for it to
 * exit, and ignores any launch failure.
 */
using System;
using System.Diagnostics;

namespace AoIisReset 
{
	class Program 
	{
		static void Main(string[] args) 
		{
			Process oProcess = new Process();
			oProcess.StartInfo.FileName = "iisreset.exe";
			oProcess.StartInfo.ErrorDialog = true;
			// Any other argument count or value runs iisreset with no arguments.
			if (1 == args.Length) 
			{
				string sArg = args[0].ToLower();
				if ("-start" == sArg) 
				{
					oProcess.StartInfo.Arguments = "-start";
				} 
				else if ("-stop" == sArg) 
				{
					oProcess.StartInfo.Arguments = "-stop";
				}
			}

			try 
			{
				if (oProcess.Start()) {
					oProcess.WaitForExit();
				}
			} 
			catch (System.Exception) {} 
		}
	}
}
