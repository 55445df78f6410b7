using System.Reflection;
using System.Runtime.CompilerServices;

namespace KnxConsole150.Helper
{
    static class MethodBaseExtensions
    {
        /// <summary>
        /// Line of the call, e.g. MethodBase.GetCurrentMethod().GetCurrentLineNumber() in the line
        /// that logs an exception.
        /// </summary>
        internal static int GetCurrentLineNumber(this MethodBase method, [CallerLineNumber] int lineNumber = 0)
        {
            return lineNumber;
        }
    }
}
