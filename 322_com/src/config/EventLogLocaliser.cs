using System.Globalization;
using PublicAPI.Properties;

namespace config.config
{
    /// <summary>
    /// The configuration event log's messages, from the ConfigEventLogResources strings.
    /// </summary>
    public static class EventLogLocaliser
    {
        public static string GetConfigrationDuplicateKeysError(string[] duplicateKeys)
        {
            return Format("ConfDuplicateEntry", string.Join(", ", duplicateKeys));
        }

        public static string GetConfigurationLoadErrorMessage()
        {
            return Format("ConfLoadError");
        }

        public static string GetConfigurationParseErrorMessage(object arg0)
        {
            return Format("ConfParseError", arg0);
        }

        public static string GetConfigurationReloadedMessage()
        {
            return Format("ConfReloaded");
        }

        /// <summary>
        /// The resource text, with the arguments put in its placeholders when there are any.
        /// </summary>
        private static string Format(string key, params object[] args)
        {
            string text = ConfigEventLogResources.ResourceManager.GetString(key, ConfigEventLogResources.Culture);
            return args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
        }
    }
}
