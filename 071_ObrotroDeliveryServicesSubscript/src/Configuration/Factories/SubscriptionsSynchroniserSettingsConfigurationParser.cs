namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories
{
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;

    /// <summary>
    /// Reads the subscriptions synchroniser's settings from the service host's configuration.
    /// </summary>
    public class SubscriptionsSynchroniserSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionsSynchronisation";

        private readonly string sectionPath;

        /// <summary>
        /// A null or empty path falls back to the default section path.
        /// </summary>
        public SubscriptionsSynchroniserSettingsConfigurationParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public SubscriptionsSynchroniserSettingsConfigurationParser() : this(DefaultSectionPath) { }

        /// <summary>
        /// Without the section the settings are empty and name no service, so none is hosted.
        /// </summary>
        public SubscriptionsSynchroniserSettings CreateSubscriptionsSynchroniserSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as SubscriptionsSynchroniserConfigSection;
            return section != null ? section.SubscriptionsSynchroniserSettings : new SubscriptionsSynchroniserSettings();
        }
    }
}
