namespace Obrotro.DeliveryServices.Logging
{
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration;
    using Obrotro.DeliveryServices.Configuration.Extensions;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Interfaces;
    using Obrotro.DeliveryServices.Logging.Properties;

    /// <summary>
    /// Parses logger configuration into an <see cref="ILogger"/> object
    /// </summary>
    public class LoggerConfigurationParser
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// The name of the default logger configuration section
        /// </summary>
        private const string DefaultLoggerSection = "obrotro.deliveryservices/logger";

        /// <summary>
        /// The name of the attribute with the section name
        /// </summary>
        private readonly string sectionName;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerConfigurationParser"/> class.
        /// </summary>
        public LoggerConfigurationParser()
            : this(DefaultLoggerSection)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerConfigurationParser"/> class.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        public LoggerConfigurationParser(string sectionName)
        {
            // No check is made here; a null or unknown name only fails later, when CreateLogger
            // looks the section up.
            this.sectionName = sectionName;
        }

        /// <summary>
        /// Creates the logger.
        /// </summary>
        /// <returns>A log object configured from the configuration</returns>
        /// <exception cref="ConfigurationErrorsException">
        /// The logger section does not exist
        /// </exception>
        public ILogger CreateLogger()
        {
            Tracer.WriteVerbose("[LoggerConfigurationParser::CreateLogger] Creating logger from {0}", this.sectionName);

            // Throws ConfigurationErrorsException before any consumer is built when the section is
            // missing or of another type.
            var loggerConfig = GetLoggerConfig(this.sectionName);

            // This query is deferred: CreateConsumer runs for each entry only when LoggerImpl
            // copies the sequence into its list, so each consumer is built once, there. Entries
            // that do not yield an ILogConsumer are dropped, so the logger may end up with no
            // consumers at all.
            var consumers = from logConsumer in loggerConfig.LogConsumers.Entries()
                            let consumer = CreateConsumer(logConsumer)
                            where IsNotNull(consumer)
                            select consumer;

            return new LoggerImpl(consumers, loggerConfig.DuplicateInterval, loggerConfig.DuplicateLimit);
        }

        /// <summary>
        /// Creates the consumer.
        /// </summary>
        /// <param name="logConsumerObject">The log consumer object.</param>
        /// <returns>A log consumer object</returns>
        private static ILogConsumer CreateConsumer(ObjectElement logConsumerObject)
        {
            // The "as" cast turns an object of the wrong type into null, which is traced and then
            // filtered out by the caller instead of failing the whole logger.
            ILogConsumer logConsumer = logConsumerObject.CreateObject() as ILogConsumer;

            if (logConsumer == null)
            {
                Tracer.WriteError("[LoggerConfigurationParser::CreateConsumer] Failed to create log consumer");
            }
            else
            {
                Tracer.WriteVerbose("[LoggerConfigurationParser::CreateConsumer] Creating log consumer from {0}", logConsumer);
            }

            return logConsumer;
        }

        /// <summary>
        /// Gets the logger configuration.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns>The logger configuration</returns>
        /// <exception cref="ConfigurationErrorsException">
        /// The logger section does not exist
        /// </exception>
        private static LoggerConfigurationSection GetLoggerConfig(string sectionName)
        {
            ConfigurationSection section = ConfigurationUtil.GetSection(sectionName);
            // A section that exists but is not a LoggerConfigurationSection is treated the same as
            // a missing one.
            var loggerConfig = section as LoggerConfigurationSection;

            if (loggerConfig == null)
            {
                throw new ConfigurationErrorsException(
                    string.Format(
                        Resources.ConfigurationSectionNotFoundFormat,
                        typeof(LoggerConfigurationSection).FullName,
                        sectionName));
            }

            return loggerConfig;
        }

        /// <summary>
        /// Determines whether the specified item is not null
        /// </summary>
        /// <typeparam name="T">
        /// The type of the item
        /// </typeparam>
        /// <param name="item">
        /// The item to test
        /// </param>
        /// <returns>
        /// True if the item is not null, otherwise false
        /// </returns>
        private static bool IsNotNull<T>(T item) where T : class
        {
            // Used as the query filter so that consumers which failed to be created are skipped.
            return item != null;
        }
    }
}
