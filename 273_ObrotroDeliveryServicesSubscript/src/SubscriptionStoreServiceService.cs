/*
 * Exposes the subscription store over a single WCF endpoint. Each operation first authorizes the
 * caller and then hands the call to a shared ReplicatedSubscriptionManager. The hosting framework
 * drives the lifecycle: OnCreated supplies the control settings, OnServiceHostCreated adds the
 * endpoint, builds the manager and, when enabled, the access role, and OnStopping stops the
 * manager. Dispose releases the manager and clears it, after which every operation fails in
 * Authorize. Operations called before OnServiceHostCreated, on an instance built from dictionary
 * settings, find no manager and fail the same way.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.SubscriptionsStore.Contract;
using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model;
using Obrotro.DeliveryServices.SubscriptionsStore.Helpers;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using System.Collections.Generic;
using System.IO;

namespace Obrotro.DeliveryServices.SubscriptionsStore
{
    /// <summary>
    /// One instance serves every call, and calls may run at the same time on different threads, so
    /// all properties here are shared across concurrent requests.
    /// </summary>
    [ServiceBehavior(
            UseSynchronizationContext = false, 
            InstanceContextMode = InstanceContextMode.Single,
            ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SubscriptionStoreServiceService : IRemoteSubscriptionsManager, IWcfServiceControl, IDisposable
    {
        /// <summary>
        /// The virtual account of the Windows service, built from its service name.
        /// CreateDatabaseSecurity grants it full control of the database folder and makes it the
        /// owner.
        /// </summary>
        public static readonly NTAccount RequiredAccount = new NTAccount(string.Format(@"NT SERVICE\{0}", SubscriptionsStoreService.FeatureInstance.Constants.SubscriptionStoreWindowsServiceName));

        /// <summary>
        /// Takes an existing manager and copies its dictionary settings. OnServiceHostCreated later
        /// assigns a newly built manager to SubscriptionsManager, replacing this one.
        /// </summary>
        public SubscriptionStoreServiceService(string storeName, ReplicatedSubscriptionManager replicatedSubscriptionsManager, ServiceControlSettings serviceControlSettings)
        {
            if (replicatedSubscriptionsManager == null)
            {
                throw new ArgumentNullException("replicatedSubscriptionsManager");
            }
            SubscriptionsManager = replicatedSubscriptionsManager;
            PersistentDictionarySettings = SubscriptionsManager.Settings;
            Settings = serviceControlSettings;
            StoreName = storeName;
        }

        /// <summary>
        /// Used by the startup module; SubscriptionsManager stays null here until
        /// OnServiceHostCreated builds it from these settings.
        /// </summary>
        public SubscriptionStoreServiceService(string storeName, PersistentDictionarySettings persistentDictionarySettings, ServiceControlSettings serviceControlSettings)
        {
            if (persistentDictionarySettings == null)
            {
                throw new ArgumentNullException("persistentDictionarySettings");
            }

            PersistentDictionarySettings = persistentDictionarySettings;
            Settings = serviceControlSettings;
            StoreName = storeName;
        }

        private string StoreName
        {
            get;
            set;
        }

        private Authorizer AccessRole
        {
            get;
            set;
        }

        private PersistentDictionarySettings PersistentDictionarySettings
        {
            get;
            set;
        }

        public ReplicatedSubscriptionManager SubscriptionsManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Runs the authorization checks before the manager check, so a caller who is not
        /// authorized fails on authorization even when the manager is missing.
        /// </summary>
        private void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            this.AccessRole.Demand();

            if (this.SubscriptionsManager == null)
            {
                SubscriptionsStoreTracer.Tracer.WriteError("SubscriptionStoreServiceService.Authorize: The subscriptions manager has not been created");
                throw new InvalidOperationException("The subscriptions manager has not been created");
            }
        }

        /// <summary>
        /// Dispose(false) does nothing, because the manager is only released on the disposing path.
        /// </summary>
        ~SubscriptionStoreServiceService()
        {
            Dispose(false);
        }

        // Implement IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing SubscriptionsManager makes a second Dispose a no-op. It also makes OnStopping
        /// return early and makes later operations throw in Authorize.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && SubscriptionsManager != null)
            {
                SubscriptionsManager.Dispose();
                SubscriptionsManager = null;
            }
        }

        #region IRemoteSubscriptionsManager Members

        /// <summary>
        /// Does no work past the authorization check.
        /// </summary>
        public void SaveChanges()
        {
            this.Authorize();
        }

        public IList<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            this.Authorize();

            return  this.SubscriptionsManager.GetSubscriptions(userData);
        }

        public int GetSubscriptionsCount()
        {
            this.Authorize();

            return this.SubscriptionsManager.GetSubscriptionsCount();
        }

        public Stream GetAllSubscriptionsKeys()
        {
            this.Authorize();

            return this.SubscriptionsManager.GetAllSubscriptionsKeys();
        }

        public Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated)
        {
            this.Authorize();

            // Passes null as the second argument of the manager's call.
            return this.SubscriptionsManager.GetAllSubscriptionsKeysUpdatedSince(lastUpdated, null);
        }

        public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IList<string> subscriptionKeys)
        {
            Authorize();

            // Asks the manager for the entries with ReplicationSyncHostMode.Omit.
            return SubscriptionsManager.GetSubscriptionsByKeys(subscriptionKeys, ReplicationSyncHostMode.Omit);
        }

        public IList<SubscriptionInfo> GetSubscriptionsById(IEnumerable<string> subscriptionIds)
        {
            this.Authorize();

            return this.SubscriptionsManager.GetSubscriptions(subscriptionIds);
        }

        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            this.Authorize();

            return this.SubscriptionsManager.GetSubscription(userData, resourceId);
        }

        public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties)
        {
            this.Authorize();

            return this.SubscriptionsManager.AddSubscription(userData,resourceId,status, properties);
        }

        public void AddOrUpdateSubscriptions(IList<SubscriptionInfoWithUserName> subscriptions)
        {
            this.Authorize();

            this.SubscriptionsManager.AddOrUpdateSubscriptions(subscriptions);
        }

        public void MarkSubscriptionsDeleted()
        {
            this.Authorize();

            this.SubscriptionsManager.MarkSubscriptionsDeleted();
        }

        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            this.Authorize();

            return this.SubscriptionsManager.RemoveSubscription(userData, resourceId);
        }

        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            this.Authorize();

            return this.SubscriptionsManager.UpdateSubscription(userData, resourceId, updateData);
        }

        public OperationResult UpdateSubscriptionById(string subscriptionId, SubscriptionUpdateData updateData)
        {
            this.Authorize();

            return this.SubscriptionsManager.UpdateSubscription(subscriptionId, updateData);
        }

        #endregion IRemoteSubscriptionsManager Members

        #region IWcfServiceControl Members

        /// <summary>
        /// Reports false when no settings have been supplied.
        /// </summary>
        public bool Enabled
        {
            get { return ((Settings != null) && Settings.Enabled); }
        }

        public ServiceControlSettings Settings
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns quietly when the manager was never built or has already been disposed.
        /// </summary>
        public void OnStopping()
        {
            if (SubscriptionsManager == null)
            {
                return;
            }

            SubscriptionsStoreTracer.Tracer.WriteVerbose("[SubscriptionStoreServiceService] Stopping subscriptions manager.");
            SubscriptionsManager.Stop();
            SubscriptionsStoreTracer.Tracer.WriteInformation("[SubscriptionStoreServiceService] Stopped.");
        }

        /// <summary>
        /// Reads Settings without a null check, so settings must already have come from a
        /// constructor or OnCreated. The endpoint is added even when the service is disabled, but
        /// the access role is only created when enabled.
        /// </summary>
        public void OnServiceHostCreated(ServiceHost host)
        {
            SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? "" : " not");

            // Configure WCF endpoint
            host.AddServiceEndpoint(typeof(IRemoteSubscriptionsManager), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            // Keeps exception details out of the faults returned to WCF clients.
            host.IncludeExceptionDetailInFaults(false);
            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            // Builds a new manager on every call, from the host name read from the framework, the
            // store name and settings, and the folder security below. If the host URL is missing
            // or malformed, the exception escapes and host setup stops here.
            SubscriptionsManager = new ReplicatedSubscriptionManager(SubscriptionStoreServiceService.GetStoreFrontHost(), StoreName, PersistentDictionarySettings, CreateDatabaseSecurity());

            if (this.Settings.Enabled)
            {
                SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnServiceHostCreated: Creating Access Role");
                this.AccessRole = new Authorizer(this.Settings.Endpoint, "accessSubscriptionStore");
            }
        }

        /// <summary>
        /// A null argument keeps whatever settings the constructor set.
        /// </summary>
        public void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.OnCreated");

            if (serviceControlSettings == null)
            {
                return;
            }

            Settings = serviceControlSettings;
        }

        /// <summary>
        /// Both rules apply full control to the folder and inherit to its subfolders and files. The
        /// service account is also made the folder's owner.
        /// </summary>
        private static System.Security.AccessControl.DirectorySecurity CreateDatabaseSecurity()
        {
            var dirSecurity = new System.Security.AccessControl.DirectorySecurity();
            // Allow full access to the identity that owns the windows service
            dirSecurity.AddAccessRule(new FileSystemAccessRule(RequiredAccount, FileSystemRights.FullControl,
                                                               InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                               PropagationFlags.None,
                                                               AccessControlType.Allow));

            // Also allow full access to adminstrators who may want to configure the replication settings etc.
            dirSecurity.AddAccessRule(new FileSystemAccessRule(NTAccountExtensions.LocalAdministratorsGroup, FileSystemRights.FullControl,
                                                               InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                               PropagationFlags.None,
                                                               AccessControlType.Allow));
            // Set the owner.
            dirSecurity.SetOwner(RequiredAccount);
            return dirSecurity;
        }

        /// <summary>
        /// Reads the framework's HostBaseUrl property and throws if it is empty or not an absolute
        /// URI. On success it returns only the host name, without scheme, port or path.
        /// </summary>
        private static string GetStoreFrontHost()
        {
            // Get StoreFront URL
            var registry = DSRegistry.GetRegistry();
            var framework = registry.LightweightFrameworkController;
            var storeFrontBaseUrl = framework.GetFrameworkProperty("HostBaseUrl");
            SubscriptionsStoreTracer.Tracer.WriteVerbose("SubscriptionStoreServiceService.GetStoreFrontHost: {0}", storeFrontBaseUrl);

            if (String.IsNullOrEmpty(storeFrontBaseUrl))
            {
                throw new Exception("Unable to obtain StoreFront base Url");
            }

            if (!Uri.IsWellFormedUriString(storeFrontBaseUrl, UriKind.Absolute))
            {
                throw new Exception("Invalid StoreFront base Url");
            }

            var hostUrl = new Uri(storeFrontBaseUrl);
            return hostUrl.Host;
        }
        #endregion  IWcfServiceControl Members
    }
}
