// Reads the delegated forms authentication server settings from their configuration section, for the
// startup module that registers them; no part holds it.
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration
{
    public class DFASettingsParser
    {
        public const string DefaultSectionPath = "obrotro.deliveryservices/delegatedFormsServer";

        /// <summary>
        /// The settings of the section; a missing section, or one of another type, throws a ConfigurationErrorsException.
        /// </summary>
        public DFASettings CreateDelegatedFormsServerSettings()
        {
            return ConfigurationUtil.GetSectionOrFail<DFAConfigurationSection>(DefaultSectionPath).DelegatedFormsServerSettings;
        }
    }
}
