using System;
using System.IO;
using log4net.Util;


namespace SyvoVo.Converter.GuiApplication.Util
{
    /// <summary>
    /// Custom log4net converter to replace current user data of ELDALOR.
    /// WARNING: This implementation is only able to replace the ELDALOR data
    /// placeholder. Other placeholders like %property will be replaced incorrectly
    /// or ignored.
    /// </summary>
    public class EldalorDataPatternConverter : PatternConverter
    {
        /// <summary>
        /// Constructor of EldalorDataPatternConverter
        /// </summary>
        public EldalorDataPatternConverter()
        {
            // Nothing to do here
        }

        /// <summary>
        /// Converts the pattern to the appropriate value.
        /// </summary>
        /// <param name="writer">The TextWriter to write the formatted event to.</param>
        /// <param name="state">The state object on which this converter is to lookup the property.</param>
        protected override void Convert(TextWriter writer, object state)
        {
            // The registry is read each time the pattern is formatted, not once at startup.
            var dataDirectory = RegistryHelper.ReadInstallPathFromRegistry();

            // An empty install path falls back to the user's documents folder.
            if (dataDirectory == String.Empty)
            {
                dataDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // For example, install path C:\Data with option Logs gives C:\Data\Logs; a rooted
            // option replaces the base path.
            dataDirectory = Path.Combine(dataDirectory, this.Option);

            writer.Write(dataDirectory);
        }
    }
}
