/*
 * Builds subscription managers backed by a DocumentDB client, and falls back to one shared
 * disabled manager whenever storage or the customer context is unavailable. The constructor reads
 * the settings section from the service locator once. If the URI, key or deployment id is missing,
 * it returns early and leaves the client null, which Create later treats as disabled. Otherwise it
 * creates the client, prepares the database and reads a fallback customer id from app settings.
 * Create checks the customer, its favorites preference, the client and a customer id in turn, then
 * wraps a per-customer DocDb manager in a monitoring manager.
 */
using Obrotro.DeliveryServices.DazzleResources.DocumentDbConfiguration;
using Obrotro.DeliveryServices.DazzleResources.Subscription;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Microsoft.Azure.Documents.Client;
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb
{
    public class DocumentDbSubscriptionsManagerFactory : ISubscriptionsManagerFactory
    {
        public static readonly string SectionName = "obrotro.deliveryservices/documentDbSubscriptions";
        
        /// <summary>
        /// Stays null when required settings are missing; Create takes that null as the signal to
        /// return the disabled manager.
        /// </summary>
        private readonly DocumentClient documentClient;
        private readonly string deploymentId;
        private readonly IIdGenerator idGenerator;
        /// <summary>
        /// A single instance, returned by every fallback path in Create, so no object is allocated
        /// per call.
        /// </summary>
        private readonly ISubscriptionsManager disabledSubscriptionsManager = new DisabledSubscriptionsManager();
        /// <summary>
        /// Used only when the customer has no cloud customer id; may be null if the app setting is
        /// absent.
        /// </summary>
        private readonly string testCustomerId;
        
        public DocumentDbSubscriptionsManagerFactory(IIdGenerator idGenerator)
        {
            var config = ServiceLocation.GetInstanceOrDefault<DocumentDbSubscriptionsSection>();

            // The null-conditional covers a missing section, and any one of the three values being
            // empty stops setup.
            if (string.IsNullOrEmpty(config?.Uri)
                || string.IsNullOrEmpty(config.PrivateKey)
                || string.IsNullOrEmpty(config.DeploymentId))
            {
                Tracer.WriteVerbose("DocumentDbSubscriptionsManagerFactory : Required settings for DocumentDB Subscriptions Manager not found.");

                return;
            }

            // Database initialization needs the client, so it runs right after the client is
            // created and before Create can hand out a manager.
            this.documentClient = new DocumentClient(new Uri(config.Uri), config.PrivateKey);
            DocDbSubscriptionsManager.EnsureInitializedDatabase(this.documentClient);
            this.deploymentId = config.DeploymentId;
            this.idGenerator = idGenerator;

            this.testCustomerId = ConfigurationManager.AppSettings["TestCustomerId"];
            Tracer.WriteVerbose("DocumentDbSubscriptionsManagerFactory : TestCustomerId:" + this.testCustomerId);
        }
        
        /// <summary>
        /// Create multi-tenant subscription manager instance.  If there is no ICloudCustomer in ServiceLocator,
        /// then we cannot support multi-tenant.
        /// </summary>
        public ISubscriptionsManager Create()
        {
            ICloudCustomer customer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

            // Checked before the client, so a customer with favorites turned off gets the disabled
            // manager even when storage is configured.
            if ((customer == null) || !customer.Preferences.FavoritesEnabled)
            {
                return this.disabledSubscriptionsManager;
            }

            if (this.documentClient == null)
            {
                return this.disabledSubscriptionsManager;
            }

            // Example: a null cloud id with TestCustomerId set uses the test id. An empty-string
            // cloud id is not replaced by ??, so it reaches the check below and yields the
            // disabled manager.
            string customerId = customer.ObrotroCloudCustomerId ?? this.testCustomerId;
            if (string.IsNullOrEmpty(customerId))
            {
                Tracer.WriteVerbose("DocumentDbSubscriptionsManagerFactory : Enabled but no customerId, treat as disabled");
                return this.disabledSubscriptionsManager;
            }

            // Each call builds a new manager bound to this customer that shares the factory's
            // client, id generator and deployment id.
            return new MonitoringSubscriptionManager(new DocDbSubscriptionsManager(this.documentClient, customerId, this.idGenerator, this.deploymentId));
        }

        private static readonly Diagnostics.Tracer Tracer = TraceHelper.Tracer;
    }
}
