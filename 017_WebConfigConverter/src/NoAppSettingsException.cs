/*
 * Exception whose message names the file that lacks the expected appSettings section.
 */
using System;

namespace WebConfigConverter
{
    public class NoAppSettingsException : Exception
    {
        public NoAppSettingsException(string path) : base("No AppSettings in document: " + path)
        {
        }
    }
}
