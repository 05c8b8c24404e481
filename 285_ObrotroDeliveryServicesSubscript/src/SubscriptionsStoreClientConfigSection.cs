/*
 * Binds a configuration section holding an enabled flag and a client endpoint element. It exposes
 * them to the parser as a lazily built settings object, and converts them to and from a
 * SubscriptionStoreClient through Set and Get.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.WindowsServices.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration
{
    public class SubscriptionsStoreClientConfigSection : ConfigurationSection, IConfigManagementSection
    {
        private const string EndpointPropertyName = "clientEndpoint";
        private const string EnabledPropertyName = "enabled";

        /// <summary>
        /// Built on first read of SubscriptionsStoreClientSettings and then reused.
        /// </summary>
        private ISubscriptionsStoreClientSettings clientSettings;

        /// <summary>
        /// Values live in the base class's property bag under the attribute name, not in fields.
        /// </summary>
        [ConfigurationProperty(EnabledPropertyName, IsRequired = true, DefaultValue = true)]
        public virtual bool Enabled
        {
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }

        /// <summary>
        /// Enabled is copied when this first runs, so a later Set does not change the cached
        /// object's Enabled.
        /// </summary>
        public ISubscriptionsStoreClientSettings SubscriptionsStoreClientSettings => clientSettings ??
                                                                                    (clientSettings =
                                                                                        new SubscriptionsStoreClientSettingsBase
                                                                                        {
                                                                                            Enabled = Enabled,
                                                                                            Endpoint = ClientEndpoint.ClientEndpoint
                                                                                        });

        /// <summary>
        /// Only a SubscriptionStoreClient is accepted; null, or an object of any other type, throws
        /// before any value is changed.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var subscriptionStoreClient = configurationObject as SubscriptionStoreClient;
            if (subscriptionStoreClient == null)
            {
                throw new NullReferenceException("SubscriptionStoreClient");
            }
            Enabled = subscriptionStoreClient.Enabled;
            // The existing endpoint element is updated in place, not replaced.
            ClientEndpoint.Set(subscriptionStoreClient.ClientEndpoint);
        }

        public IConfigObject Get()
        {
            // Each call builds a new object, and the endpoint comes from casting the element's Get
            // result.
            return new SubscriptionStoreClient()
            {
                Enabled = Enabled,
                ClientEndpoint = (ClientEndpoint)ClientEndpoint.Get()
            };
        }

        /// <summary>
        /// Returns the name under which the section is registered.
        /// </summary>
        public string SectionName => SectionInformation.Name;
    }
}
