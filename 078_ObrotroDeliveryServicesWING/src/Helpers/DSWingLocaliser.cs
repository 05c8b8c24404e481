using System;
using Obrotro.DeliveryServices.WING.Properties;

namespace Obrotro.DeliveryServices.WING.Helpers
{
    /// <summary>
    /// Builds the WING configuration messages from the resources, naming the section (and the cause, where given).
    /// </summary>
    public static class DSWingLocaliser
    {
        public static string MissingWingConfigurationSection(string sectionPath)
        {
            return string.Format("{0}: {1}", Resources.MissingWingConfigurationSection, sectionPath);
        }

        public static string InvalidWingConfigurationSection(string sectionPath)
        {
            return string.Format("{0}: {1}", Resources.InvalidWingConfigurationSection, sectionPath);
        }

        public static string WingConfigurationParsingError(string sectionPath, Exception exception)
        {
            var message = string.Format("{0}: {1}", Resources.WingConfigurationParsingError, sectionPath);
            return exception == null ? message : message + " (" + exception.Message + ")";
        }
    }
}
