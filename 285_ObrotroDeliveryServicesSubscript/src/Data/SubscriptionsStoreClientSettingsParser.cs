/*
 * Looks up the subscriptions store client section at a given path, or at the default path when
 * none is given. It returns the section's cached settings, or a new empty settings object when the
 * lookup fails.
 */
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data
{
    public class SubscriptionsStoreClientSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionsStoreClient";
        private readonly string sectionPath;

        public SubscriptionsStoreClientSettingsParser(string sectionPath)
        {
            // Null and empty paths both fall back to the default, so passing an empty string
            // behaves like the parameterless constructor.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        public SubscriptionsStoreClientSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        public ISubscriptionsStoreClientSettings CreateClientSettings()
        {
            // The as cast gives null both when no section exists at the path and when it has
            // another type.
            var section = ConfigurationUtil.GetSection(sectionPath) as SubscriptionsStoreClientConfigSection;
            if (section == null)
            {
                // In this case Enabled is false and Endpoint is null, since neither property is
                // set.
                return new SubscriptionsStoreClientSettingsBase();
            }
            else
            {
                return section.SubscriptionsStoreClientSettings;
            }
        }
    }
}
