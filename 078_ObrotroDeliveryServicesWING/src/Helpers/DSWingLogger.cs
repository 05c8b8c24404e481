using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.WING.Helpers
{
    /// <summary>
    /// The event log entries of the WING configuration.
    /// </summary>
    [LoggingConstantsClass]
    public static class DSWingLogger
    {
        [LoggingCategory("Obrotro WING Configuration")]
        public static readonly short WingConfigurationCategory = 2880;

        private const short MissingWingConfigurationSectionCode = 1;

        private const short InvalidWingConfigurationSectionCode = 2;

        private const short WingConfigurationParsingErrorCode = 3;

        public static void LogMissingWingConfigurationSection(string sectionPath)
        {
            Logger.LogMessage(MissingWingConfigurationSectionCode, WingConfigurationCategory, MessageType.Error, null, DSWingLocaliser.MissingWingConfigurationSection(sectionPath));
        }

        public static void LogInvalidWingConfigurationSection(string sectionPath)
        {
            Logger.LogMessage(InvalidWingConfigurationSectionCode, WingConfigurationCategory, MessageType.Error, null, DSWingLocaliser.InvalidWingConfigurationSection(sectionPath));
        }

        public static void LogWingConfigurationParsingError(string sectionPath, Exception exception)
        {
            Logger.LogMessage(WingConfigurationParsingErrorCode, WingConfigurationCategory, MessageType.Error, exception, DSWingLocaliser.WingConfigurationParsingError(sectionPath, null));
        }
    }
}
