using System;

namespace KnxConsole150.Helper
{
    /// <summary>
    /// Colored, time-stamped console output. Writes are serialized so lines from several threads
    /// don't mix their colors.
    /// </summary>
    static class ConsoleWrapper
    {
        private static readonly object consoleLock = new object();

        internal static void WriteColoredLine(string message, ConsoleColor color)
        {
            lock (consoleLock)
            {
                ConsoleColor previous = Console.ForegroundColor;
                Console.ForegroundColor = color;
                Console.WriteLine(message);
                Console.ForegroundColor = previous;
            }
        }

        internal static void WriteDebug(string message)
        {
            WriteColoredLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [DEBUG] " + message, ConsoleColor.Gray);
        }

        internal static void WriteInformation(string message, ConsoleColor color)
        {
            WriteColoredLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [INFO] " + message, color);
        }

        /// <summary>
        /// With arguments the message is a format string, e.g. ("Router {0} ...", name).
        /// </summary>
        internal static void WriteWarning(string message, params object[] args)
        {
            string text = args != null && args.Length > 0 ? string.Format(message, args) : message;
            WriteColoredLine(DateTime.Now.ToString("HH:mm:ss.fff") + " [WARN] " + text, ConsoleColor.Yellow);
        }

        /// <summary>
        /// ID names what the error is about (a router, a client name or socket); highlight marks
        /// errors of the router store.
        /// </summary>
        internal static void WriteException(string message, object ID = null, bool highlight = false)
        {
            string text = DateTime.Now.ToString("HH:mm:ss.fff") + " [ERROR] " + (ID != null ? "(" + ID + ") " : string.Empty) + message;
            WriteColoredLine(text, highlight ? ConsoleColor.Magenta : ConsoleColor.Red);
        }
    }
}
