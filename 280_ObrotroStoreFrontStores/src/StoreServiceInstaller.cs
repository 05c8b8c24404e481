/*
 * Creates, wires up and removes store web applications through the base installer and the
 * framework's feature tree. AddStoreService builds the IIS application under a stopped pool and
 * installs a fixed tree of web features. It then fills the StoreService model with a certificate,
 * token manager, subscription-store client, discovery record and roaming entries, saves
 * everything, and starts the pool only after that. The anonymous path runs through
 * ConfigureAnonymousStore, which calls AddPnaToStore, so the PNA methods are both public entry
 * points and steps of creation. RemoveStoreService unlinks receivers, authentication, PNA
 * redirect, web application, subscription store and roaming, in that order.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.WebServices;
using Obrotro.StoreFront.Model.Workflow;
using Obrotro.StoreFront.Stores.Pna;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
using Obrotro.StoreFront.Roaming;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFrontConfiguration.Model.Common;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using System.ServiceModel;

namespace Obrotro.StoreFront.Stores {
    /// <summary>
    /// The isHttps and storeFriendlyName fields carry values from the latest AddStoreService call
    /// into CreateProperties, so an instance reports whatever that call last assigned.
    /// </summary>
    public class StoreServiceInstaller : InstallWebApplicationBase {

        /// <summary>
        /// Windows service name that is restarted after a default-configured store is added and
        /// again after any store is removed.
        /// </summary>
        private const string subscriptionStoreServiceName = "ObrotroSubscriptionsStore";
        private const string eventSource = "Obrotro Store Service";
        private const string storeConsumerName = "Dazzle Resource Consumer";
        /// <summary>
        /// Account passed to CreateSelfSignedCertificate for the per-store certificate made in
        /// ConfigureSubscriptionStoreClient, in the same slot where AddStoreService passes the app
        /// pool account.
        /// </summary>
        private const string readAccessNtAccount = "NT Service\\ObrotroSubscriptionsStore";
        /// <summary>
        /// Factory name used when no subscription-store connection string is given; public so other
        /// code can compare against it.
        /// </summary>
        public static readonly string LocalStorageFactory = "subscriptionsStoreFactoryFactory";
        /// <summary>
        /// Factory name chosen when a connection string is supplied, paired with storing that
        /// string on the service.
        /// </summary>
        private const string sqlStorageFactory = "adoSubscriptionsFactoryFactory";
        /// <summary>
        /// {0} takes the CRC32 record id, {1} the friendly name and {2} the discovery endpoint;
        /// values go in unescaped, so the friendly name must be plain text for LoadXml to accept
        /// the result.
        /// </summary>
        private const string storeServiceRecordFormat = "<?xml version='1.0' encoding='utf-8'?><Service type='store' xmlns='http://www.obrotro.com/ServiceRecord'><SRID>{0}</SRID><Name>{1}</Name><Address>{2}</Address></Service>";
        /// <summary>
        /// Replaces the local or SQL factory name when a store is configured as anonymous.
        /// </summary>
        private const string lockedDownFactoryName = "lockedDownSubscriptionsManagerFactoryFactory";
        /// <summary>
        /// {0} takes the store's ServiceRef as the last path segment of a local named-pipe address.
        /// </summary>
        private const string obrotroSubscriptionsStoreUri = "net.pipe://localhost/Obrotro/Subscriptions/{0}";
        private bool isHttps;
        private string storeFriendlyName;
        /// <summary>
        /// Every store created here shares this one pool, so its account receives the certificate
        /// and group memberships.
        /// </summary>
        private string resourcesAppPoolName = "Obrotro Delivery Services Resources";

        public StoreServiceInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement, IIISUtilities IisUtilities)
            : base(management, certificateManagement, securityGroupManagement, IisUtilities) {
        }

        #region PNA Module

        /// <summary>
        /// Returns a saved store; authenticationService may be null only when anonymous is true. On
        /// a cloud server the anonymous flag installs no anonymous feature and no authentication
        /// service is attached. An empty or null connection string selects the local subscription
        /// store.
        /// </summary>
        public StoreService AddStoreService(string virtualPath, AuthenticationService authenticationService, long siteId, bool anonymous = false, Farm defaultFarm = null, string friendlyName = "Store", string subscriptionStoreConnectionString = null) {
            // Checked up front so that the non-anonymous branch further down can call methods on
            // authenticationService without a null test.
            if (authenticationService == null && !anonymous) {
                throw new ArgumentNullException("authenticationService");
            }

            // The friendly name becomes the certificate subject, the service record name and the
            // roaming display name, so it cannot be null.
            if (friendlyName == null) {
                throw new ArgumentNullException("friendlyName");
            }

            try {
                Trace.WriteLine(string.Format("StoreServiceInstaller::AddStoreService: Creating Store Service. Virtual Path: {0}, SiteId: {1}", virtualPath, siteId));
                // Same emptiness rule as ConfigureSubscriptionStoreClient; it decides here whether
                // the subscription service is restarted.
                bool defaultSubscriptionStoreConfiguration = string.IsNullOrEmpty(subscriptionStoreConnectionString);
                // Kept in a field because the parameterless CreateProperties override reports it.
                storeFriendlyName = friendlyName;
                Uri diaplayedBaseUrl = FrameworkManagement.GetSite(siteId).HostbaseUrl;
                // System.Uri lowercases the scheme, so the ordinal comparison with "https" matches
                // any casing in the configured URL.
                isHttps = diaplayedBaseUrl.Scheme.Equals("https");

                // The pool stays stopped while configuration is written and is started only at the
                // end, and only off cloud servers.
                IAppPool storeAppPool = IISUtilities.CreateStoppedApplicationPool(resourcesAppPoolName);

                // The certificate is issued for the pool account so that pool can use it; its
                // thumbprint is recorded on the store below.
                X509Certificate2 storeCertificate = this.CertificateManagement.CreateSelfSignedCertificate(friendlyName, storeAppPool.Account.Value);

                Trace.WriteLine(string.Format("StoreServiceInstaller::AddStoreService: Created Store certificate: {0}", storeCertificate.Thumbprint));

                // The application runs in the shared resources pool and logs under the store event
                // source.
                IWebApplicationInstance storeWebApplication = this.Add(virtualPath, null, resourcesAppPoolName, siteId, eventSource);
                // The anonymous feature is installed only for a non-cloud anonymous store, the
                // same condition that later selects ConfigureAnonymousStore.
                AddRequiredWebFeatures(storeWebApplication, anonymous && !ServerInfo.LocalServer.IsCloudServer);

                System.Configuration.Configuration storeConfig = ConfigurationUtil.ReadConfigurationFromFile(storeWebApplication.ConfigLocation);
                // The model is built over the freshly written web.config, so the settings that
                // follow become config changes committed by Save.
                StoreService storeService = new StoreService(storeWebApplication.SiteId, storeWebApplication.VirtualPath, storeWebApplication.ServiceFriendlyName, storeConfig, storeWebApplication.TenantId, storeWebApplication.Id, storeWebApplication.Data, true);

                Trace.WriteLine("StoreServiceInstaller::AddStoreService: Added Store WebFeatures");

                // Add receiver tokens
                string receiverTokenServiceId = Guid.NewGuid().ToString();

                // The audience name is derived from the displayed base URL, which also becomes the
                // audience URI, tying tokens to the address users see.
                string audienceName = HostUtilities.CreateAudienceName(diaplayedBaseUrl);

                // Create the faux certificate id
                string storeCertificateId = Guid.NewGuid().ToString();

                // The certificate entry gets a new GUID as its id; the token manager refers to the
                // certificate only through that id.
                storeService.Certificates.Add(new Obrotro.StoreFront.Model.Common.Certificate(storeCertificateId) { Thumbprint = storeCertificate.Thumbprint });

                // Accepts a single audience and trusts the issuer whose certificate id is
                // storeCertificateId, linking tokens to the certificate added above.
                TokenManager receiverTokenManager = new TokenManager(receiverTokenServiceId) { DisplayName = storeConsumerName, AllowedAudiences = new Audiences { new Audience(audienceName) { AudienceUri = diaplayedBaseUrl } }, TrustedIssuers = { DecipherId = storeCertificateId } };
                storeService.TokenManagers.Add(receiverTokenManager);
                // Records the token manager's id under TokenServiceId in the common resource data
                // so it can be found by key.
                storeService.StoreResources.CommonData.Add(new ObjectData("TokenServiceId") { Value = receiverTokenServiceId });

                // Existing entries are cleared first, so calling it again still leaves exactly
                // three applications.
                AddGotoApplications(storeService);

                // Adaptor for the NFuse workflow feature installed under the workflow integration
                // feature in AddRequiredWebFeatures.
                storeService.Workflow.NFuseWorkflowAdaptors.Add(new NFuseWorkflowAdaptor { Name = "AppController" });

                // Runs before the anonymous branch, so for an anonymous store the locked-down
                // factory set later replaces the factory name chosen here.
                ConfigureSubscriptionStoreClient(storeService, subscriptionStoreConnectionString);

                // Add the app pool account to the required security groups
                this.SecurityGroupManagement.AddMemberToGroup(storeAppPool.Account.Value, "ObrotroDelegatedAuthenticatorUsers", true);
                // The pool account joins both groups; the third argument is true for both calls.
                this.SecurityGroupManagement.AddMemberToGroup(storeAppPool.Account.Value, "ObrotroSubscriptionsStoreServiceUsers", true);

                // If this is the local store then restart the Subscription Store Service so that it can pick up the new default store configuration.
                if (defaultSubscriptionStoreConfiguration && !ServerInfo.LocalServer.IsCloudServer) {
                    // Skipped for SQL-backed stores and on cloud servers; for a SQL-backed store
                    // no restart happens here even though the subscription service was
                    // reconfigured.
                    ServiceUtilities.RestartService(subscriptionStoreServiceName, true);
                }

                // Calculate the service URL
                string serviceUrl = HostUtilities.JoinUrlFragments(diaplayedBaseUrl.ToString(), virtualPath);

                // Set the Store endpoint
                string storeEndpoint = HostUtilities.JoinUrlFragments(serviceUrl, "/endpoints/v1");
                // For a base URL B and virtual path /Store, the store endpoint is
                // B/Store/endpoints/v1.
                storeService.DiscoveryService.StoreEndpoint = storeEndpoint;

                // Calculate the service record endpoint
                string serviceRecordEndpoint = HostUtilities.JoinUrlFragments(serviceUrl, "/discovery");
                // Hashing the lowercased discovery URL makes the id case-insensitive and
                // repeatable: the same site and path always produce the same SRID.
                string serviceRecordId = CRC32Calculator.GetCRC32Hash(serviceRecordEndpoint.ToLower());

                // Add the Store to the default Roaming Service
                RoamingService roamingService = (RoamingService)this.FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(siteId)).First();
                // First() throws InvalidOperationException when the site has no roaming service;
                // the outer catch logs and rethrows it.
                roamingService.AddGlobalService(storeService, serviceRecordId, string.Empty, storeFriendlyName, serviceRecordEndpoint, false);

                // Set the service record
                string serviceRecord = string.Format(storeServiceRecordFormat, serviceRecordId, storeFriendlyName, serviceRecordEndpoint);
                XmlDocument xDoc = new XmlDocument();
                // Throws XmlException if the formatted record is not well-formed XML, before
                // anything is saved.
                xDoc.LoadXml(serviceRecord);
                storeService.DiscoveryService.ServiceRecord = xDoc;

                // These are the defaults for authenticated stores. The anonymous branch turns off
                // both passthrough and the updater.
                UpdaterType roamingUpdaterType = UpdaterType.Obrotro;
                // Authenticated defaults; only the anonymous non-cloud branch changes them.
                bool passthroughEnabled = true;
                // Farms are cleared first, so a null defaultFarm leaves the store with no farms.
                storeService.FarmsConfiguration.Farms.Clear();
                if (defaultFarm != null) {
                    storeService.FarmsConfiguration.Farms.Add(defaultFarm);
                }

                // Cloud servers skip both anonymous configuration and authentication linking,
                // leaving those to the cloud features.
                if (anonymous && !ServerInfo.LocalServer.IsCloudServer) {
                    Trace.WriteLine("StoreServiceInstaller::AddStoreService: Configuring the Anonymous Store authentication");

                    roamingUpdaterType = UpdaterType.None;
                    passthroughEnabled = false;

                    // This saves the store and adds PNA before the roaming and final store saves
                    // below.
                    ConfigureAnonymousStore(storeService, serviceUrl);
                }
                else if (!ServerInfo.LocalServer.IsCloudServer) {
                    ((IAuthenticatedService)storeService).SetAuthenticationService(authenticationService, FrameworkManagement.GetSite(siteId).HostbaseUrl);
                    // Reached only when anonymous is false, so the guard at the top guarantees
                    // authenticationService is not null here.
                    authenticationService.Save();
                }

                // Add the ACS record to roaming service
                string acsServiceId = Guid.NewGuid().ToString();
                // Passthrough and updater follow the anonymous branch, and the final flag repeats
                // the non-cloud anonymous condition.
                roamingService.AddGlobalAccount(storeService, acsServiceId, storeFriendlyName, string.Empty, passthroughEnabled, roamingUpdaterType, RemoteAccessType.None, anonymous && !ServerInfo.LocalServer.IsCloudServer);
                // Roaming is saved before the store so the store's final save happens last.
                roamingService.Save();

                storeService.Save();

                if (!ServerInfo.LocalServer.IsCloudServer) {
                    // On cloud servers the pool created above is left stopped.
                    IISUtilities.StartApplicationPool(storeAppPool.Name);
                }

                Trace.WriteLine(string.Format("StoreServiceInstaller::AddStoreService: Added Store Service {0}", storeService.VirtualPath));

                return storeService;
            }
            catch (Exception ex) {
                // Logs and rethrows with the original stack; nothing created before the failure is
                // undone here.
                Trace.WriteLine(string.Format("StoreServiceInstaller::AddStoreService: Failed to add Store Service WebApplicationInstance: Virtual Path: {0}. {1}", virtualPath, ex));

                throw;
            }
        }

        /// <summary>
        /// Configure the subscription store client of the Store service
        /// </summary>
        /// <param name="storeService">The Store service</param>
        /// <param name="subscriptionStoreConnectionString">If null then the local subscription store is used otherwise use the SQL factory</param>
        private void ConfigureSubscriptionStoreClient(StoreService storeService, string subscriptionStoreConnectionString) {
            // The pipe address is per store, keyed by ServiceRef, so each store gets its own
            // subscription endpoint.
            Uri subscriptionStoreServiceUri = new Uri(string.Format(obrotroSubscriptionsStoreUri, storeService.ServiceRef));

            Trace.WriteLine(string.Format("StoreServiceInstaller::AddStoreService: Configuring the Subscriptions Store Service Client: {0}", storeService.ServiceRef));
            storeService.SubscriptionStoreClient.ClientEndpoint.Uri = subscriptionStoreServiceUri;
            // Streamed transfer is set on the client endpoint; the server side is configured
            // separately through SubscriptionStoreService.
            storeService.SubscriptionStoreClient.ClientEndpoint.TransferMode = TransferMode.Streamed;
            storeService.SubscriptionStoreClient.Enabled = true;

            bool defaultSubscriptionStoreConfiguration = string.IsNullOrEmpty(subscriptionStoreConnectionString);
            // Subscription is enabled in both cases; only the factory and, for SQL, the connection
            // string differ.
            storeService.Subscription.Enabled = true;
            if (defaultSubscriptionStoreConfiguration) {
                storeService.Subscription.FactoryName = LocalStorageFactory;
            }
            else {
                // The connection string is written only for SQL; the local factory uses none.
                storeService.DatabaseConnectionString.ConnectionString = subscriptionStoreConnectionString;
                storeService.Subscription.FactoryName = sqlStorageFactory;
            }

            // The local subscription store service is configured only off cloud servers, so cloud
            // stores get the client settings alone.
            if (!ServerInfo.LocalServer.IsCloudServer) {
                SubscriptionStoreService subscriptionStoreService =
                    (SubscriptionStoreService)this.FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory());

                // A separate certificate is created per store, using ServiceRef as its name, for
                // each non-cloud store.
                X509Certificate2 certificate = CertificateManagement.CreateSelfSignedCertificate(storeService.ServiceRef, readAccessNtAccount);

                // The service is told the pipe URI, the certificate and whether the store uses the
                // default local storage.
                subscriptionStoreService.ConfigureSubscriptionStoreService(storeService, subscriptionStoreServiceUri, certificate, defaultSubscriptionStoreConfiguration);
                subscriptionStoreService.Save();
            }
        }

        /// <summary>
        /// Remove PNA from the Store service
        /// </summary>
        /// <param name="storeService">The Store service</param>
        /// <exception cref="ArgumentNullException">Thrown when the Store service is null</exception>
        public void RemovePnaFromStore(StoreService storeService) {
            // Deletes the PNA resources feature that AddPnaToStore installs and reloads the model;
            // it does nothing if PNA is already off.
            if (storeService == null) {
                throw new ArgumentNullException("storeService");
            }

            try {
                // Disabled PNA is treated as success, so the method can be called repeatedly.
                if (!storeService.PNA.IsEnabled) {
                    Trace.WriteLine(string.Format("StoreServiceInstaller::AddPnaAuthentication: PNA is not enabled for the Store: SiteId: {0}, Virtual Path: {1}", storeService.SiteId, storeService.VirtualPath));
                    return;
                }

                IWebApplicationInstance storeWebFeature = GetRootWebApplicationInstance(storeService);

                // Searches all descendants of the store web application; null means the feature is
                // already gone.
                IFeatureInstance pnaResourcesFeature = FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass(storeWebFeature, FeatureConstants.PnaResourcesFeature).FirstOrDefault();

                // Remove pna support from store if it is enabled
                if (pnaResourcesFeature != null) {
                    FrameworkManagement.FrameworkController.DeleteInstance(pnaResourcesFeature.Id, true);
                    // Reloaded only after a delete, so the model matches the changed feature tree.
                    storeService.Reload();
                }
            }
            catch (Exception ex) {
                Trace.WriteLine(string.Format("StoreServiceInstaller::RemovePnaFromStore: Failed to to remove Pna from the Store service: Virtual Path: {0}. {1}", storeService.VirtualPath, ex));

                throw;
            }
        }

        /// <summary>
        /// Add PNA authentication to the Store service
        /// </summary>
        /// <param name="storeService">The Store service</param>
        /// <exception cref="ArgumentNullException">Thrown when the Store service is null</exception>
        public void AddPnaAuthentication(StoreService storeService) {
            // Anonymous stores only get password change turned off; otherwise PNA authentication
            // is added under the explicit-common feature of the store's authentication service.
            if (storeService == null) {
                throw new ArgumentNullException("storeService");
            }

            try {
                if (!storeService.PNA.IsEnabled) {
                    Trace.WriteLine(string.Format("StoreServiceInstaller::AddPnaAuthentication: PNA is not enabled for the Store: SiteId: {0}, Virtual Path: {1}", storeService.SiteId, storeService.VirtualPath));
                    // PNA must already be on, for example via AddPnaToStore, before authentication
                    // can be added.
                    throw new Exception("PNA is not enabled for the Store service");
                }

                // An anonymous store has no authenticated logon, so it only stores password-change
                // settings and saves.
                if (storeService.Service.Anonymous) {
                    // add disabled in PNA password change option for the anonymous store
                    storeService.PNA.ChangePasswordAllowed = "Never";
                    storeService.PNA.ChangePasswordUrl = string.Empty;
                    storeService.Save();
                    return;
                }

                // Check if there is a explicitCommonFeature in the Authentication service
                StoreManagement storeManagement = new StoreManagement(FrameworkManagement);
                AuthenticationService authenticationService = storeManagement.GetStoreAuthenticationService(storeService);

                // The ExplicitBL setting is a precondition; without it this throws instead of
                // installing anything.
                if (!authenticationService.AuthenticationSettings.Values.OfType<ExplicitBL>().Any()) {
                    Trace.WriteLine(string.Format("StoreServiceInstaller::UpdateStorePnaPasswordChangeOption: The change password option for the pna store: Virtual Path: {0}, SiteId: {1} has not been set. The explicitCommonFeature is not installed.",
                    storeService.VirtualPath, storeService.SiteId));

                    throw new Exception("Explicit authentication must be enabled in the Authentication service for password change");
                }

                // Already enabled counts as done, which makes repeated calls harmless.
                if (authenticationService.PnaAuthentication.IsEnabled) {
                    Trace.WriteLine(string.Format("StoreServiceInstaller::UpdateStorePnaPasswordChangeOption: PNA authentication is already enabled for the service: SiteId: {0}, Virtual Path: {1}", storeService.SiteId, storeService.VirtualPath));
                    return;
                }

                Trace.WriteLine(string.Format("StoreServiceInstaller::UpdateStorePnaPasswordChangeOption: Add pna protocol authentication feature instance to the store: Virtual Path: {0}, SiteId: {1}.", storeService.VirtualPath, storeService.SiteId));

                // Get wing and explicitcommon instances
                IWebApplicationInstance authWebFeature = GetRootWebApplicationInstance(authenticationService);

                // Only direct children of the authentication web application are searched for
                // WING, matching where AddRequiredWebFeatures places it on stores.
                IFeatureInstance wingFeature = FrameworkManagement.FrameworkController.GetChildInstancesOfClass(authWebFeature, FeatureConstants.WINGFeatureType).FirstOrDefault();


                // Add PNA common feature if it does not exist
                var featureInstallBase = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                if (wingFeature == null) {
                    // WING is added only when missing, so an existing instance is not duplicated.
                    featureInstallBase.Add(FeatureConstants.WINGFeatureType, authWebFeature);
                }

                // First() throws InvalidOperationException if no explicit-common feature exists
                // anywhere under the web application.
                IFeatureInstance explicitCommonFeature = FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass(authWebFeature, FeatureConstants.ExplicitCommonFeatureType).First();

                // install pna covers pna common
                featureInstallBase.Add(FeatureConstants.PnaAuthenticationFeature, explicitCommonFeature);

                // Reloads the authentication service so its PnaAuthentication reflects the new
                // feature.
                authenticationService.Reload();
            }
            catch (Exception ex) {
                Trace.WriteLine(string.Format("StoreServiceInstaller::AddPnaAuthentication: Failed to to add Pna authentication to the Store service: Virtual Path: {0}. {1}", storeService.VirtualPath, ex));

                throw;
            }
        }

        /// <summary>
        /// Add PNA to the Store service
        /// </summary>
        /// <param name="storeService">The Store service</param>
        /// <exception cref="ArgumentNullException">Thrown when the Store service is null</exception>
        public void AddPnaToStore(StoreService storeService) {
            // Installs the PNA resources feature under the store feature and reloads; the reverse
            // of RemovePnaFromStore.
            if (storeService == null) {
                throw new ArgumentNullException("storeService");
            }

            try {
                // Returns early when PNA is on, so the feature is never installed twice.
                if (storeService.PNA.IsEnabled) {
                    Trace.WriteLine(string.Format("StoreServiceInstaller::AddPnaToStore: PNA is already enabled for the Store: SiteId: {0}, Virtual Path: {1}", storeService.SiteId, storeService.VirtualPath));
                    return;
                }

                Trace.WriteLine(string.Format("StoreServiceInstaller::AddPnaToStore: Enable PNA support for the Store. SiteId: {0}, Virtual Path: {1}", storeService.SiteId, storeService.VirtualPath));

                // Get store object
                IWebApplicationInstance storeWebFeature = GetRootWebApplicationInstance(storeService);

                // First() throws InvalidOperationException if the web application has no store
                // feature descendant.
                IFeatureInstance storeFeature = FrameworkManagement.FrameworkController.GetDescendentInstancesOfClass(storeWebFeature, FeatureConstants.StoreFeatureType).First();

                // Add PNA store feature
                var featureInstallBase = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
                featureInstallBase.Add(FeatureConstants.PnaResourcesFeature, storeFeature);

                // Reloads so the model matches the feature tree after the install.
                storeService.Reload();
            }
            catch (Exception ex) {
                Trace.WriteLine(string.Format("StoreServiceInstaller::AddPnaToStore: Failed to add PNA to the Store service: Virtual Path: {0}. {1}", storeService.VirtualPath, ex));

                throw;
            }
        }

        #endregion

        /// <summary>
        /// Locks the store down, marks it anonymous, points authentication at the store endpoint,
        /// then enables PNA with anonymous logon and no password change.
        /// </summary>
        private void ConfigureAnonymousStore(StoreService storeService, string storeUrl) {
            storeService.Service.LockedDown = true;
            storeService.Gateways.RequireTokenConsistency = false;
            // Overrides the factory name ConfigureSubscriptionStoreClient set earlier in
            // AddStoreService.
            storeService.Subscription.FactoryName = lockedDownFactoryName;
            storeService.Service.Anonymous = true;
            // The authentication endpoint equals the store endpoint, B/Store/endpoints/v1 for base
            // B and path /Store.
            string authenticationEndpoint = HostUtilities.JoinUrlFragments(storeUrl, "/endpoints/v1");
            storeService.DiscoveryService.AuthenticationEndpoint = authenticationEndpoint;

            // Saved before AddPnaToStore, which ends by calling Reload on this same object.
            storeService.Save();

            AddPnaToStore(storeService);

            var pnaManagement = new PnaManagement(FrameworkManagement);
            // PnaManagement applies these after PNA is installed, so the PNA feature exists when
            // they run.
            pnaManagement.UpdatePnaPasswordChangeOption(storeService, false);
            pnaManagement.UpdatePnaLogonMethod(storeService, LogonMethod.Anonymous);
        }

        /// <summary>
        /// Replaces the applications list with three fixed entries, each given as name, short code
        /// and description.
        /// </summary>
        private static void AddGotoApplications(StoreService storeService) {
            storeService.GotoApplications.Clear();

            storeService.GotoApplications.AddGotoApplication("GotoMeeting", "g2m", "Online Meetings Made Easy");
            storeService.GotoApplications.AddGotoApplication("GoToWebinar", "g2w", "Webinars Made Easy");
            storeService.GotoApplications.AddGotoApplication("GoToTraining", "g2t", "Online Training Made Easy");
        }

        /// <summary>
        /// Builds the feature tree: WING and the service record directly under the application, and
        /// resources common under WING. The dazzleResourcesFeature sits under resources common,
        /// with online integration, workflow integration and the anonymous feature under it, and
        /// NFuse workflow under workflow integration.
        /// </summary>
        private void AddRequiredWebFeatures(IWebApplicationInstance storeWebApplication, bool anonymousStore) {
            var featureInstallBase = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);
            // Each Add returns the new instance, which becomes the parent of the next level, so
            // the order of these calls matters.
            IFeatureInstance wingFeature = featureInstallBase.Add(FeatureConstants.WINGFeatureType, storeWebApplication);

            // Add the cloud features only when this is a cloud server
            if (ServerInfo.LocalServer.IsCloudServer) {
                // Cloud features hang directly off the web application.
                featureInstallBase.Add(FeatureConstants.CloudServicesFeatureType, storeWebApplication);
                featureInstallBase.Add(FeatureConstants.CloudStoreAuthenticatorFeatureType, storeWebApplication);
            }

            IFeatureInstance resourcesCommonFeature = featureInstallBase.Add(FeatureConstants.ResourcesCommonFeatureType, wingFeature);
            IFeatureInstance dazzleResourcesFeature = featureInstallBase.Add(FeatureConstants.DazzleResourcesFeatureType, resourcesCommonFeature);
            featureInstallBase.Add(FeatureConstants.OnlineIntegrationFeatureType, dazzleResourcesFeature);
            IFeatureInstance workflowFeature = featureInstallBase.Add(FeatureConstants.WorkflowIntegrationFeatureType, dazzleResourcesFeature);
            featureInstallBase.Add(FeatureConstants.NfuseWorkflowFeatureType, workflowFeature);
            featureInstallBase.Add(FeatureConstants.ServiceRecordFeatureType, storeWebApplication);

            // Add the Anonymous Store feature
            if (anonymousStore) {
                Trace.WriteLine("StoreServiceInstaller::AddStoreService: Adding anonymous Store feature");
                // Installed under dazzleResourcesFeature only when the caller passed true, which
                // AddStoreService does for non-cloud anonymous stores.
                featureInstallBase.Add(FeatureConstants.AnonymousStoreFeature, dazzleResourcesFeature);
            }
        }

        protected override Dictionary<string, string> CreateProperties() {
            // Dictionary.Add throws ArgumentException if the base already returns either key.
            Dictionary<string, string> props = base.CreateProperties();
            // bool.ToString yields "True" or "False".
            props.Add("UseHttps", this.isHttps.ToString());
            // Null if AddStoreService has not assigned a friendly name on this instance.
            props.Add("Friendly Name", this.storeFriendlyName);
            return props;
        }

        /// <summary>
        /// Unlinks in order: receivers, authentication, PNA redirect, store web application,
        /// subscription store, then roaming. A null webReceivers list skips the receiver step, and
        /// every receiver in the list must implement IAuthenticatedService.
        /// </summary>
        public void RemoveStoreService(StoreService storeService, List<WebReceiverService> webReceivers = null) {
            if (storeService == null) {
                throw new ArgumentNullException("storeService");
            }

            try {
                Trace.WriteLine(string.Format("StoreServiceInstaller::RevoveStoreService: Removing Store Service. Virtual Path: {0}, SiteId: {1}", storeService.VirtualPath, storeService.SiteId));

                // Unlink receivers for web
                StoreManagement storeManagement = new StoreManagement(FrameworkManagement);
                // A null result is allowed; every step that uses authService is guarded.
                AuthenticationService authService = storeManagement.GetStoreAuthenticationService(storeService);
                if (webReceivers != null) {
                    if (authService != null) {
                        // Cast throws InvalidCastException for a receiver that is not an
                        // IAuthenticatedService, and the exception is rethrown by the outer catch.
                        webReceivers.Cast<IAuthenticatedService>().ForEach(wr => wr.RemoveAuthenticationService(authService));
                        // Saved once after all receivers are detached, not once per receiver.
                        authService.Save();
                    }

                    // Each receiver's root web application instance is deleted as well, not just
                    // its link.
                    IEnumerable<IFeatureInstance> receiverWebFeatures = webReceivers.Select(GetRootWebApplicationInstance).Cast<IFeatureInstance>();

                    foreach (var receiverWebFeature in receiverWebFeatures) {
                        Trace.WriteLine(string.Format("StoreServiceInstaller::RevoveStoreService: Removing linked Receiver for Web {0}", receiverWebFeature.Id));
                        FrameworkManagement.FrameworkController.DeleteInstance(receiverWebFeature.Id, true);
                    }
                }

                // Unlink auth service
                if (authService != null) {
                    RemoveStoreFromAuthenticationService(storeService, authService);
                }

                // unlink pna redirect service
                var pnaRedirectService =
                    FrameworkManagement.GetRootConfigBasedFeatures(new PnaRedirectServiceFactory(storeService.SiteId)).FirstOrDefault() as PnaRedirectService;
                // The redirect is cleared only when it points at this store's virtual path,
                // compared ignoring case; a redirect to another store is left alone.
                if (pnaRedirectService != null && pnaRedirectService.StoreServiceVirtualPath != null && pnaRedirectService.StoreServiceVirtualPath.Equals(storeService.VirtualPath, StringComparison.OrdinalIgnoreCase)) {
                    Trace.WriteLine("StoreServiceInstaller::RevoveStoreService: Clearing default Pna service");
                    pnaRedirectService.PnaRedirect.XmlConfigUrl = null;
                    pnaRedirectService.Save();
                }

                // Remove Store WebAppInstance
                IFeatureInstance storeWebFeature = GetRootWebApplicationInstance(storeService) as IFeatureInstance;
                // The as cast yields null when the root instance is not an IFeatureInstance, and
                // deletion is then skipped.
                if (storeWebFeature != null) {
                    FrameworkManagement.FrameworkController.DeleteInstance(storeWebFeature.Id, true);
                }

                // Unlink subscription store
                SubscriptionStoreService subscriptionStoreService =
                    (SubscriptionStoreService)this.FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory());
                // Unlike the add path, this runs without a cloud-server check, followed by a
                // service restart.
                subscriptionStoreService.RemoveStore(storeService);
                subscriptionStoreService.Save();

                // Restart subscription store service
                ServiceUtilities.RestartService(subscriptionStoreServiceName, false);

                // Unlink the Store from Roaming
                RoamingService roamingService = (RoamingService)this.FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(storeService.SiteId)).First();
                RoamingManagement roamingManagement = new RoamingManagement(FrameworkManagement);
                // The roaming service is fetched with First(), which throws when the site has
                // none.
                roamingManagement.RemoveStoreRoamingConfiguration(storeService, roamingService);
                roamingService.Save();

                Trace.WriteLine(string.Format("StoreServiceInstaller::RevoveStoreService: Removed Store Service. Virtual Path: {0}, SiteId: {1}", storeService.VirtualPath, storeService.SiteId));
            }
            catch (Exception ex) {
                Trace.WriteLine(string.Format("StoreServiceInstaller::RevoveStoreService: Failed to remove Store Service: Virtual Path: {0}. {1}", storeService.VirtualPath, ex));

                throw;
            }
        }

        /// <summary>
        /// Detaches the store from the authentication service and saves both sides; the caller
        /// passes it only a non-null authService.
        /// </summary>
        private void RemoveStoreFromAuthenticationService(StoreService storeService, AuthenticationService authService) {
            if (storeService == null) {
                throw new ArgumentNullException("storeService");
            }

            if (authService == null) {
                throw new ArgumentNullException("authService");
            }

            Trace.WriteLine(string.Format("StoreServiceInstaller::RevoveStoreService: Unlinking Authentication Service {0}", authService));
            ((IAuthenticatedService)storeService).RemoveAuthenticationService(authService);
            authService.Save();
            // Both objects are saved because the link is recorded on each of them.
            storeService.Save();
        }

    }
}
