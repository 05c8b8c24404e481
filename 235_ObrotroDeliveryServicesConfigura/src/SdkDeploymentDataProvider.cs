// ReSharper disable once CheckNamespace
namespace Obrotro.DeliveryServices.ConfigurationApi.Provider
{
    using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;
    using Obrotro.DeliveryServices.ConfigurationApi.Data.Unauthenticated;
    using Obrotro.DeliveryServices.ConfigurationApi.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.Stores;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implements <see cref="IDeploymentDataProvider"/>
    /// Provides information using the SDK API
    /// </summary>
    public class SdkDeploymentDataProvider : IDeploymentDataProvider
    {
        /// <summary>
        /// This tracer is internal and static, so it is shared by every instance and usable
        /// elsewhere in the assembly.
        /// </summary>
        internal static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ConfigurationApi");

        /// <summary>
        /// Create is called once per GetSummary, and that single management object is passed to
        /// every store, receiver and capability lookup in the call.
        /// </summary>
        private readonly IFrameworkManagementFactory managementFactory;

        /// <summary>
        /// Each visitor inspects one level (the deployment, a store, or a web receiver site) and
        /// returns a capability or null. Nulls are filtered out, so a visitor can decline by
        /// returning null.
        /// </summary>
        private readonly IList<IDeploymentCapabilityVisitor> deploymentCapabilityVisitors;

        private readonly IList<IStoreCapabilityVisitor> storeCapabilityVisitors;
        
        private readonly IList<IReceiverWebCapabilityVisitor> receiverWebCapabilityVisitors;

        private readonly IConfigurationReplicationServiceDataProvider replicationServiceDataProvider;

        /// <summary>
        /// Every dependency is rejected up front if null, so GetSummary never reads a null field.
        /// Empty visitor lists are accepted and simply produce empty capability lists.
        /// </summary>
        public SdkDeploymentDataProvider(IFrameworkManagementFactory managementFactory, 
                                         IConfigurationReplicationServiceDataProvider serviceDataProvider,
                                         IList<IDeploymentCapabilityVisitor> deploymentCapabilityVisitors, 
                                         IList<IStoreCapabilityVisitor> storeCapabilityVisitors,
                                         IList<IReceiverWebCapabilityVisitor> receiverWebCapabilityVisitors)
        {
            if (managementFactory == null)
            {
                throw new ArgumentNullException("managementFactory");
            }

            if (serviceDataProvider == null)
            {
                throw new ArgumentNullException("serviceDataProvider");
            }

            if (deploymentCapabilityVisitors == null)
            {
                throw new ArgumentNullException("deploymentCapabilityVisitors");
            }

            if (storeCapabilityVisitors == null)
            {
                throw new ArgumentNullException("storeCapabilityVisitors");
            }

            if (receiverWebCapabilityVisitors == null)
            {
                throw new ArgumentNullException("receiverWebCapabilityVisitors");
            }

            this.replicationServiceDataProvider = serviceDataProvider;

            this.deploymentCapabilityVisitors = deploymentCapabilityVisitors;

            this.storeCapabilityVisitors = storeCapabilityVisitors;

            this.receiverWebCapabilityVisitors = receiverWebCapabilityVisitors;

            this.managementFactory = managementFactory;
        }
        
        /// <summary>
        /// Collects the store and deployment summaries first, then attaches the replication status
        /// and error. Any exception raised while collecting is traced, logged, and turned into a
        /// result with status "error", an empty summary and the fatal collection error id. The
        /// method therefore returns a result instead of throwing.
        /// </summary>
        public DeploymentResult<UnauthenticatedSummary> GetSummary()
        {
            try
            {
                var management = this.managementFactory.Create();

                var currentSummary = new UnauthenticatedSummary
                {
                    stores = GetUnauthenticatedStoreSummaries(management),
                    storefront = GetUnauthenticatedDeploymentSummary(management),
                };

                Obrotro.DeliveryServices.ConfigurationApi.Data.Common.DataError error;
                // Replication problems never throw from here. They come back as "updating" with
                // the error filled in, so the store data already collected is still returned.
                string status = GetDeploymentReplicationStatus(out error);

                // The timestamp uses the "O" round-trip format specifier, an ISO 8601 form.
                var deploymentResult = new DeploymentResult<UnauthenticatedSummary>
                {
                    error = error,
                    status = status,
                    result = currentSummary,
                    timestamp = string.Format("{0:O}", SystemTime.Now),
                    version = "1.0"
                };

                return deploymentResult;
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[SdkDeploymentDataProvider::GetSummary] Fatal exception during collection: {0}", ex);

                ProviderLogger.LogDataCollectionFailure(ex);

                // Only the id is set, so the message keeps its default value.
                var dataError = new DataError { id = SdkDeploymentDataProviderErrors.FatalCollectionException };

                var deploymentResult = new DeploymentResult<UnauthenticatedSummary>
                {
                    error = dataError,
                    result = new UnauthenticatedSummary(),
                    status = "error",
                    timestamp = string.Format("{0:O}", SystemTime.Now),
                    version = "1.0"
                };

                return deploymentResult;
            }
        }

        /// <summary>
        /// Returns "ready" only when the local service is running and reports Complete or
        /// NotRequired. Every other path returns "updating". The error starts as a new, empty
        /// DataError and is filled only on the not-running and exception paths, so a successful
        /// call still hands back an error object, not null.
        /// </summary>
        private string GetDeploymentReplicationStatus(out DataError error)
        {
            error = new DataError();

            try
            {
                // This check comes before GetUpdateState, so a stopped service is reported under
                // its own error id rather than as a communication failure.
                if (this.replicationServiceDataProvider.IsLocalServiceRunning)
                {
                    SynchronisationState state = this.replicationServiceDataProvider.GetUpdateState();

                    switch (state.CurrentUpdateStatus)
                    {
                        case UpdateStatus.Complete:
                        case UpdateStatus.NotRequired:
                            return "ready";

                        // Any status other than Complete or NotRequired, including values added
                        // later, counts as still updating.
                        default:
                            return "updating";
                    }
                }
                else
                {
                    Tracer.WriteError("[SdkDeploymentDataProvider::GetDeploymentReplicationStatus] Configuration Replication service not running");

                    error.id = SdkDeploymentDataProviderErrors.ConfigurationReplicationNotRunningId;
                    error.message = Errors.ConfigurationReplicationNotRunning;

                    return "updating";
                }
            }
            catch (Exception ex)
            {
                // Any exception here, whether from IsLocalServiceRunning or GetUpdateState, is
                // reported with the communication error id.
                Tracer.WriteError("[SdkDeploymentDataProvider::GetDeploymentReplicationStatus] Could not determine replication state, exception: {0}", ex);

                error.id = SdkDeploymentDataProviderErrors.ConfigurationReplicationCommunicationId;
                error.message = Errors.ConfigurationReplicationCommunicationError;

                return "updating";
            }
        }

        /// <summary>
        /// Combines the account service URL with the capabilities from the deployment-level
        /// visitors.
        /// </summary>
        private UnauthenticatedDeploymentSummary GetUnauthenticatedDeploymentSummary(IFrameworkManagement management)
        {
            var unauthenticatedDeploymentSummary = new UnauthenticatedDeploymentSummary
                                                                {
                                                                    accountServiceUrl = GetAccountServiceUrl(management),
                                                                    capabilities = GetDeploymentCapabilities(management)
                                                                };
                                                        
            return unauthenticatedDeploymentSummary;
        }
        
        /// <summary>
        /// Each store found in the root configuration becomes one summary. The Cast throws
        /// InvalidCastException if the factory yields anything other than StoreService, and that
        /// exception ends up in GetSummary's error result.
        /// </summary>
        private List<UnauthenticatedStoreSummary<UnauthenticatedReceiverWebSummary>> GetUnauthenticatedStoreSummaries(IFrameworkManagement management)
        {
            var factory = new StoreServiceFactory(-1);
            var list = management.GetRootConfigBasedFeatures(factory).Cast<StoreService>().ToList();

            // Both store and receiver URLs are built by joining the default host base URL with the
            // item's virtual path.
            return
                list.Select(store => new UnauthenticatedStoreSummary<UnauthenticatedReceiverWebSummary>
                                         {
                                             capabilities = GetStoreCapabilities(management, store),
                                             id = store.ServiceRef,
                                             url = HostUtilities.JoinUrlFragments(management.GetDefaultHostBaseUrl().AbsoluteUri, store.VirtualPath),
                                             receiverForWebSites = GetUnauthenticatedReceiverForWebSummaries(management, store),
                                             storeName = store.Name
                                         }).ToList();
        }

        private List<UnauthenticatedReceiverWebSummary> GetUnauthenticatedReceiverForWebSummaries(IFrameworkManagement management, StoreService store)
        {
            // Every member of UnprivilegedIISUtilities except GetDefaultIISSite throws
            // NotImplementedException. Any other call made into it during this lookup therefore
            // propagates and turns the whole GetSummary into its error result.
            var manager = new StoreManagement(management);
            var rfwServices = manager.GetStoreWebReceiverServices(store, new UnprivilegedIISUtilities()).ToList();

            return rfwServices.Select(rfw => new UnauthenticatedReceiverWebSummary
                                                 {
                                                     id = rfw.ServiceRef,
                                                     url = HostUtilities.JoinUrlFragments(management.GetDefaultHostBaseUrl().AbsoluteUri, rfw.VirtualPath),
                                                     capabilities = GetReceiverWebCapabilities(management, store, rfw)
                                                 }).ToList();            
        }

        /// <summary>
        /// Runs every receiver visitor against this site and keeps only the non-null results, so
        /// the list may be empty.
        /// </summary>
        private List<DeploymentCapability> GetReceiverWebCapabilities(IFrameworkManagement management, StoreService store, WebReceiverService rfw)
        {
            return
                this.receiverWebCapabilityVisitors.Select(v => v.GetCapability(management, store, rfw)).WhereNotNull().
                    ToList();
        }

        /// <summary>
        /// Asks each store visitor in list order and keeps the non-null capabilities in that order.
        /// </summary>
        private List<DeploymentCapability> GetStoreCapabilities(IFrameworkManagement management, StoreService store)
        {
            return this.storeCapabilityVisitors.Select(v => v.GetCapability(management, store)).WhereNotNull().ToList();
        }

        /// <summary>
        /// Same pattern as the store and receiver levels, but the visitors receive only the
        /// management object.
        /// </summary>
        private List<DeploymentCapability> GetDeploymentCapabilities(IFrameworkManagement management)
        {
            return
                this.deploymentCapabilityVisitors.Select(v => v.GetCapability(management)).WhereNotNull().ToList();
        }

        /// <summary>
        /// Builds the account service URL from the first roaming service found for the default IIS
        /// site. It returns an empty string when no roaming service exists.
        /// </summary>
        private static string GetAccountServiceUrl(IFrameworkManagement management)
        {
            var factory = new RoamingServiceFactory(management.GetDefaultIISSiteID());
            var roaming = (RoamingService) (management.GetRootConfigBasedFeatures(factory).FirstOrDefault());

            if (roaming == null)
            {
                return string.Empty;
            }

            // First throws InvalidOperationException when no entry is named ServiceRootHint. That
            // exception reaches GetSummary's catch and fails the whole summary.
            var serviceRootUrl = roaming.Roaming.CommonData.First(cd => cd.Name == "ServiceRootHint").Value;

            // Only the host base's trailing slash is trimmed, and nothing is added between the
            // parts. For example, base "A/", path "/P" and hint "/H" give "A/P/H", but path "P"
            // would give "AP/H".
            var url = string.Format("{0}{1}{2}", roaming.Routing.HostbaseUrl.AbsoluteUri.TrimEnd('/'), roaming.VirtualPath, serviceRootUrl);

            return url;
        }
    }
}
