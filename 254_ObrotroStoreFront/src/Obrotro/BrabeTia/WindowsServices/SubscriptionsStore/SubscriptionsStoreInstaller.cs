namespace Obrotro.StoreFront.WindowsServices.SubscriptionsStore
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Security.Cryptography.X509Certificates;
    
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Tenant;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.WindowsServices.Common;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Installer to configure the SubscriptionStore Service
    /// </summary>
    public class SubscriptionsStoreInstaller : InstallServiceBase
    {
        /// <summary>
        /// Active Directory security group name to allow read access 
        /// </summary>
        public const string SynchronizerGroupName = "ObrotroSubscriptionsSyncUsers";

        /// <summary>
        /// The name of the subscription store service
        /// </summary>
        public const string SubscriptionsStoreServiceName = "ObrotroSubscriptionsStore";

        /// <summary>
        /// The certificate friendly name created for subscription synchronization.
        /// </summary>
        private const string certificateFriendlyName = "Subscription Synchronisation Replication Identity";

        /// <summary>
        /// The PNRS user group name
        /// </summary>
        private const string pnrsUsersGroupName = "ObrotroPNRSUsers";

        /// <summary>
        /// The service name for the PNRS service
        /// </summary>
        private const string pnrsServiceName = "Obrotro Peer Resolution Service";

        /// <summary>
        /// The service account to grant read access to for the certificate.
        /// </summary>
        private const string readAccessNtAccount = @"NT Service\" + SubscriptionsStoreServiceName;

        /// <summary>
        /// Key used to parse out parameters
        /// </summary>
        private const string TenantidParameterKey = "TenantId";

        /// <summary>
        /// Gets the service name of the Obrotro service
        /// </summary>
        protected override string ServiceName
        {
            get { return SubscriptionsStoreServiceName; }
        }

        /// <summary>
        /// Gets the typical name given to the service for display purposes
        /// </summary>
        protected override string FriendlyName
        {
            get { return "Obrotro Subscriptions Store Service"; }
        }

        /// <summary>
        /// Gets the internal feature's service name. NOT the service name of the Obrotro service, but the name that is configured in the installer for referencing.
        /// </summary>
        protected override string InternalName
        {
            get { return "SubscriptionsStoreService"; }
        }

        /// <summary>
        /// Initializes a new instance of the InstallBasicBase class.
        /// </summary>
        /// <param name="management">Simple Framework Management class.</param>
        /// <param name="certificateManagement">A manager to work with certificates</param>
        /// <param name="securityGroupManagement">A manager to allow for interacting with security groups</param>
        public SubscriptionsStoreInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Creates a new Subscriptions Store at the specified location
        /// </summary>
        /// <param name="folder">The folder to create under the tenant services folder.</param>
        /// <param name="eventSource">The optional value where events should be logged.</param>
        /// <param name="startService">Flag to indicate if the service should be started on install.</param>
        /// <returns> An object 
        /// representing the subscriptions store feature.</returns>
        public SubscriptionStoreService AddSubscriptionsStore(string folder, string eventSource = null, bool startService = true)
        {
            Trace.WriteLine(string.Format("SubscriptionsStoreInstaller::AddSubscriptionsStore: Using folder name {0}", folder));

            try
            {
                var featureType = FeatureConstants.SubscriptionStoreFeatureType;
                // startService is passed through to the base installer. In this method it defaults
                // to true.
                var featureInstance = (FeatureInstanceBase)this.Add(featureType, folder, eventSource, startService);

                InstallBasicBase basicServiceInstaller = new InstallBasicBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);

                // The synchronizer is added by a plain InstallBasicBase and linked to the store's
                // feature instance. It has StartService false, names this store's Windows service,
                // and always uses the default tenant.
                var syncFeatureInstance = basicServiceInstaller.Add(FeatureConstants.SubscriptionSyncFeatureType,
                    null,
                    Guid.Empty,
                    featureInstance,
                    eventSource,
                    new Dictionary<string, string> { { "StartService", "false" } },
                    new Dictionary<string, string> { { "WindowsServiceName", ServiceName } },
                    new Dictionary<string, string> { { TenantidParameterKey, FrameworkTenant.DefaultTenantId.ToString() } });

                Trace.WriteLine(string.Format("SubscriptionsStoreInstaller::AddSubscriptionsStore: Added Synchronizer {0}", syncFeatureInstance.Id));

                // This is the object that is configured, saved and returned below.
                var syncManagement = (SubscriptionStoreService)this.FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory());

                // The store's virtual service account joins the PNRS users group. PNRS is then
                // restarted right away so the membership change takes effect.
                this.SecurityGroupManagement.AddMemberToGroup(readAccessNtAccount, pnrsUsersGroupName, true);
                ServiceUtilities.RestartService(pnrsServiceName, true);

                // Read access to the new certificate's key goes to the same NT Service account
                // that joined the PNRS group.
                var certificate = this.CertificateManagement.CreateSelfSignedCertificate(certificateFriendlyName, readAccessNtAccount);

                Trace.WriteLine(string.Format("SubscriptionsStoreInstaller::AddSubscriptionsStore: Configuring Subscription sync notify endpoint with certificate: {0}", certificate.Thumbprint));

                // On both endpoints, one certificate serves as the server certificate and as the
                // only thumbprint added for the "SubscriptionsStore" entry.
                var notifyAuth = syncManagement.SubscriptionSynchronisation.LocalCluster.ClusterNotfication.Endpoint.Authentication;
                notifyAuth.AuthenticationMode = AuthenticationMode.Certificate;
                notifyAuth.ServerCertificate.StoreLocation = StoreLocation.LocalMachine;
                notifyAuth.ServerCertificate.StoreName = "Obrotro Delivery Services";
                notifyAuth.ServerCertificate.Thumbprint = certificate.Thumbprint;
                notifyAuth.Thumbprints.Add(new Thumbprint("SubscriptionsStore") { ThumbprintValue = certificate.Thumbprint });

                Trace.WriteLine(string.Format("SubscriptionsStoreInstaller::AddSubscriptionsStore: Configuring Subscription sync database endpoint with certificate: {0}", certificate.Thumbprint));
                var replicationAuth = syncManagement.SubscriptionSynchronisation.LocalCluster.SynchronisationStateData.Replication.Endpoint.Authentication;
                replicationAuth.AuthenticationMode = AuthenticationMode.Certificate;
                replicationAuth.ServerCertificate.StoreLocation = StoreLocation.LocalMachine;
                replicationAuth.ServerCertificate.StoreName = "Obrotro Delivery Services";
                replicationAuth.ServerCertificate.Thumbprint = certificate.Thumbprint;
                replicationAuth.Thumbprints.Add(new Thumbprint("SubscriptionsStore") { ThumbprintValue = certificate.Thumbprint });

                // Both endpoint changes are persisted in a single save.
                syncManagement.Save();

                // The restart comes after the save so the service loads the new endpoint settings.
                ServiceUtilities.RestartService(ServiceName, true);

                Trace.WriteLine(string.Format("SubscriptionsStoreInstaller::AddSubscriptionsStore: Completed addition of {0}", folder));

                return syncManagement;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("SubscriptionsStoreInstaller::AddSubscriptionsStore: Failed to add Subscription Store Windows Service: Folder: {0}, {1}", folder, ex));
                // The failure is traced with the folder name and then rethrown unchanged.
                throw;
            }
        }
    }
}
