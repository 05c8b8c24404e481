namespace Obrotro.DeliveryServices.Logging
{
    using System;
    using System.Configuration;
    using System.IO;
    using Obrotro.DeliveryServices.Configuration.Interfaces;

    /// <summary>
    /// Factory for the <see cref="TextFileLogger"/>
    /// </summary>
    public class TextFileLoggerFactory : IConfiguredObjectFactory
    {
        /// <summary>
        /// Creates the log based on the configuration specified
        /// </summary>
        /// <param name="section">The unknown section.</param>
        /// <returns>
        /// A log consumer
        /// </returns>
        public object CreateObject(ConfigurationElement section)
        {
            // A section of another type becomes null and is rejected in CreateLogger.
            return CreateLogger(section as TextFileLoggerConfigSection);
        }

        /// <summary>
        /// Creates the logger.
        /// </summary>
        /// <param name="textFileLoggerConfig">The text file logger config.</param>
        /// <returns>
        /// A file log consumer
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The section is not the correct type
        /// </exception>
        private static TextFileLogger CreateLogger(TextFileLoggerConfigSection textFileLoggerConfig)
        {
            if (textFileLoggerConfig == null)
            {
                throw new ArgumentOutOfRangeException("textFileLoggerConfig");
            }

            string fileName = textFileLoggerConfig.FileName;

            // If the file name is a relative filename (defined by the starting char '~') then
            // create a full path to the file
            if (fileName.StartsWith("~"))
            {
                // ConfigurationFile is the full path of the application config file, so taking its
                // directory gives the base directory for "~".
                string configDirectory = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                configDirectory = Path.GetDirectoryName(configDirectory);
                fileName = fileName.Substring(1);
                // Leading backslashes are removed because Path.Combine would otherwise return the
                // rooted second part and ignore the base; for example "~\logs\a.txt" becomes
                // "logs\a.txt" under the config directory.
                fileName = fileName.TrimStart('\\');
                fileName = Path.Combine(configDirectory, fileName);
            }

            return new TextFileLogger(fileName);
        }
    }
}
