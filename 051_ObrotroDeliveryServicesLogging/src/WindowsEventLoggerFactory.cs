namespace Obrotro.DeliveryServices.Logging
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Interfaces;

    /// <summary>
    /// Creates Windows Event Loggers based on the event logger config.
    /// </summary>
    public class WindowsEventLoggerFactory : IConfiguredObjectFactory
    {
        /// <summary>
        /// Creates the log based on the configuration specified
        /// </summary>
        /// <param name="section">The unknown section.</param>
        /// <returns>A log consumer</returns>
        public object CreateObject(ConfigurationElement section)
        {
            var loggerConfigSection = section as WindowsEventLoggerConfigSection;

            if (loggerConfigSection == null)
            {
                // Only WindowsEventLoggerConfigSection is accepted; any other section type, or
                // null, throws before an event source is touched.
                throw new ArgumentOutOfRangeException("section");
            }

            // The logger constructor throws when the source does not exist, so a bad source stops
            // logger creation.
            return new WindowsEventLogger(loggerConfigSection.SourceName);
        }
    }
}
