/*
 * Builds a SubscriptionStoresSettings object from the configuration section at a caller-given or
 * default path. If no section of the expected type is found there, it returns settings holding an
 * empty dictionary, so the caller never receives null.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Factories
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model;

    public class SubscriptionStoresSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionStores";

        private readonly string sectionPath;

        public SubscriptionStoresSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so the parameterless constructor and
            // a call with "" read the same section.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        public SubscriptionStoresSettingsConfigurationParser() : this(DefaultSectionPath) { }

        public SubscriptionStoresSettings CreateSubscriptionStoresSettings()
        {
            var rootSection = ConfigurationUtil.GetSection(sectionPath) as SubscriptionStoresConfigSection;

            // A missing section, or one of another type, yields an empty DictionarySettings map,
            // so callers can enumerate it without a null check.
            return rootSection != null ?
                   rootSection.SubscriptionStoresSettings : new SubscriptionStoresSettings
                   {
                       DictionarySettings = new Dictionary<string, ReplicatedPersistentDictionary.Configuration.PersistentDictionarySettings>()
                   };
        }
    }
}
