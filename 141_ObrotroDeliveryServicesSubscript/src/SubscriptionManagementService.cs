namespace Obrotro.DeliveryServices.SubscriptionsManagement
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;
    using Obrotro.DeliveryServices.SubscriptionsStore;
    using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    /// <summary>
    /// Window service interface implementation details
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [ServiceKnownType(typeof(SubscriptionInfoWithUserName))]
    public class SubscriptionManagementService : ISubscriptionsManagement, IWcfServiceControl, IDisposable
    {
        /// <summary>
        /// Settings may be null here when no service control named "subscriptionsManagementService"
        /// is configured; Enabled treats that as disabled and OnCreated can supply settings later.
        /// </summary>
        public SubscriptionManagementService(ServiceControlSettings serviceControlSettings)
        {
            Settings = serviceControlSettings;
        }

        /// <summary>
        /// WCF access role
        /// </summary>
        private Authorizer AccessRole { get; set; }

        /// <summary>
        /// Gets subscription store manager that has a subscriptionStoreServiceRef and merge items 
        /// coming from that subscription store into local subscription store
        /// </summary>
        /// <returns></returns>
        public ReplicatedSubscriptionManager GetSubscriptionsManager(string storeServiceId)
        {
            // storeServiceRef from the caller is used as a registration name in the locator, so
            // any registered IWcfServiceControl name can be asked for, but only a
            // SubscriptionStoreServiceService passes the type check below.
            var service = ServiceLocation.GetInstance<IWcfServiceControl>(storeServiceId);
            var subscriptionStoreService = service as SubscriptionStoreServiceService;
            // An unknown id and a service of another type are reported the same way, so callers
            // cannot tell them apart.
            if (subscriptionStoreService == null)
            {
                SubscriptionsManagementTracer.Tracer.WriteError("SubscriptionManagementService.GetSubscriptionsManager: Service with id '{0}' does not exist.", storeServiceId);
                throw new InvalidOperationException("The requested service does not exist.");
            }

            // The store service creates its manager on its own, so a call made before that has
            // happened fails here.
            if (subscriptionStoreService.SubscriptionsManager == null)
            {
                SubscriptionsManagementTracer.Tracer.WriteError("SubscriptionManagementService.Authorize: The subscriptions manager has not been created");
                throw new InvalidOperationException("The subscriptions manager has not been created");
            }

            return subscriptionStoreService.SubscriptionsManager;
        }

        /// <summary>
        /// Authorizes client based on access role in configuration file
        /// </summary>
        private void Authorize()
        {
            // AccessRole is only created in OnServiceHostCreated when Settings.Enabled is true, so
            // on a disabled service it stays null and the demand below cannot pass.
            Security.Authorization.Abstractions.AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            AccessRole.Demand();
        }

        /// <summary>
        /// Gets subscriptions count
        /// </summary>
        public int GetSubscriptionsCount(string storeServiceRef)
        {
            // Every operation authorizes before resolving the store, so callers without the role
            // learn nothing about which store ids exist.
            Authorize();
            return GetSubscriptionsManager(storeServiceRef).GetSubscriptionsCount();
        }

        /// <summary>
        /// Gets subscriptions count
        /// </summary>
        /// <param name="updatedSince">Gets subscriptions that were updated after the updateSinceDate</param>
        public int GetUpdatedSubscriptionsCount(string storeServiceRef, DateTime updatedSince)
        {
            Authorize();
            return GetSubscriptionsManager(storeServiceRef).GetSubscriptionsCount(updatedSince);
        }

        /// <summary>
        /// Gets all subscriptions Keys
        /// </summary>
        public System.IO.Stream GetAllSubscriptionsKeys(string storeServiceRef)
        {
            Authorize();
            return GetSubscriptionsManager(storeServiceRef).GetAllSubscriptionsKeys();
        }

        /// <summary>
        /// Gets subscriptions Keys modified since the given Date
        /// </summary>
        public System.IO.Stream GetUpdatedSubscriptionsKeys(string storeServiceRef, DateTime updatedSince)
        {
            Authorize();
            // The null second argument leaves the keys unfiltered beyond the date.
            return GetSubscriptionsManager(storeServiceRef).GetAllSubscriptionsKeysUpdatedSince(updatedSince, null);
        }

        /// <summary>
        /// Returns specific subscriptions by keys
        /// </summary>
        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string storeServiceRef, IList<string> subscriptionsKeys)
        {
            Authorize();
            // ReplicationSyncHostMode.Omit is passed because this service only serves reads on
            // behalf of an administrator and is not itself a sync host.
            return
                GetSubscriptionsManager(storeServiceRef).GetSubscriptionsByKeys(
                    subscriptionsKeys,
                    SubscriptionsStore.Replication.ReplicationSyncHostMode.Omit);
        }

        /// <summary>
        /// Merges the given list of subscriptions to the subscription store
        /// </summary>
        /// <param name="subscriptions">Subscriptions to be merged into subscription store</param>
        public void AddOrUpdateSubscriptions(string storeServiceRef, IList<SubscriptionInfoWithUserName> subscriptions)
        {
            Authorize();
            GetSubscriptionsManager(storeServiceRef).AddOrUpdateSubscriptions(subscriptions);
        }

        /// <summary>
        /// Marks all subscriptions stored in SQL as deleted. 
        /// Deleted subscriptions are invisible for current WCF service.  
        /// SQL replication process physically removes deleted subscriptions.  
        /// <remarks>It is designed to sync by 'deleted' flag  at  the initial stage of synchronization to not spend much time for 
        /// Removing -we just change flag</remarks>
        /// </summary>
        public void MarkSubscriptionsDeleted(string storeServiceRef)
        {
            Authorize();
            // Only a flag is set here, so the call is quick even on a large store; the rows are
            // removed physically later.
            GetSubscriptionsManager(storeServiceRef).MarkSubscriptionsDeleted();
        }

        /// <summary>
        /// Gets whether the service is enabled
        /// </summary>
        public bool Enabled
        {
            // The service is a singleton with ConcurrencyMode.Multiple, so all members run
            // concurrently from many requests and hold no per-call state.
            get { return Settings != null && Settings.Enabled; }
        }

        /// <summary>
        /// Service control settings
        /// </summary>
        public ServiceControlSettings Settings { get; private set; }

        /// <summary>
        /// Called when the service is stopping
        /// </summary>
        public void OnStopping()
        {
            SubscriptionsManagementTracer.Tracer.WriteVerbose("SubscriptionManagementService.OnStopping");
        }

        /// <summary>
        /// Adds the endpoint to the created service host and creates the access role
        /// </summary>
        public void OnServiceHostCreated(ServiceHost host)
        {
            // This reads Settings.Enabled directly, so it fails if no settings were configured by
            // the time the host is created.
            SubscriptionsManagementTracer.Tracer.WriteVerbose("SubscriptionManagementService.OnServiceHostCreated: WCF service is {0} enabled", Settings.Enabled ? string.Empty : " not");
            // The endpoint is always added, even when disabled; callers are then turned away by
            // the null access role rather than by a missing endpoint.
            host.AddServiceEndpoint(typeof(ISubscriptionsManagement), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            // Exception details are kept out of faults, so callers only see the generic messages
            // of the InvalidOperationException thrown above.
            ServiceHostExtensions.IncludeExceptionDetailInFaults(host, false);
            ServiceHostExtensions.ApplyThrottling(host, Settings.Endpoint.ThrottlingSettings);
            if (Settings.Enabled)
            {
                SubscriptionsManagementTracer.Tracer.WriteVerbose("SubscriptionManagementService.OnServiceHostCreated: Creating Access Role");
                // The role name "serverAdministrators" ties access to that configured group on
                // this endpoint.
                AccessRole = new Authorizer(Settings.Endpoint, "serverAdministrators");
            }
        }

        /// <summary>
        /// Called when the service is created
        /// </summary>
        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            SubscriptionsManagementTracer.Tracer.WriteVerbose("SubscriptionManagementService.OnCreated");
            // A null argument keeps the settings given to the constructor instead of clearing
            // them.
            if (serviceControlSettings == null)
            {
                return;
            }

            Settings = serviceControlSettings;
        }

        public void Dispose()
        {
        }
    }
}
