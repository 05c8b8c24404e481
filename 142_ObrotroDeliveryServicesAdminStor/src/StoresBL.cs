/*
 * Exposes store administration operations, each carried out by running a PowerShell command
 * object. Every public method follows the same pattern: it logs, builds a command from the site
 * details or options, has CommandRunnerFactory.Create() supply a fresh runner for that single
 * call, and then reads the result back from a property of the command. Summary reads clear each
 * summary's StatusMessages before returning it. Store creation is a chain: create the service,
 * re-read its summary, replace the default farmset's farms, then push the farmset through
 * UpdateFarmSet. UpdateFarmSet in turn refreshes the CGE endpoints and syncs the optimal gateways.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Extensions;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Summary;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Properties;
using Resources = Obrotro.DeliveryServices.Admin.Stores.PowerShell.Properties.Resources;
using Obrotro.DeliveryServices.Admin.RoamingModel.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell
{
    public class StoresBL : PowerShellModule, IStoresBL
    {
        public const string UpdateStarted = "UpdateStarted";

        /// <summary>
        /// Only logs and sets the module name and the module file path, which is relative
        /// (Cmdlets\StoresModule.psm1).
        /// </summary>
        public StoresBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed StoresBL");

            Name = @"StoresModule";
            ModuleFile = @"Cmdlets\StoresModule.psm1";
        }

        #region Platform methods

        /// <summary>
        /// Returns the full StoreService models for all stores, with no conversion to summaries and
        /// no clearing of status messages.
        /// </summary>
        public List<StoreService> GetStoreObjects()
        {
            Logger.TraceInfo("Getting Stores list");

            var getStoresCommand = new GetStoreServicesObjects();

            CommandRunnerFactory.Create().RunCommand(getStoresCommand);

            return getStoresCommand.StoreModels;
        }

        /// <summary>
        /// Looks up a single site's StoreService. SingleOrDefault returns null when the command
        /// finds no store and throws if it finds more than one.
        /// </summary>
        public StoreService GetStoreObject(IISSiteDetails site)
        {
            Logger.TraceInfo("Getting Store");

            GetStoreServiceObject getStoreCommand = new GetStoreServiceObject(site);

            CommandRunnerFactory.Create().RunCommand(getStoreCommand);

            return getStoreCommand.StoreServices.SingleOrDefault();
        }

        /// <summary>
        /// The summary comes straight from the command's StorePnaSummary property, with no
        /// post-processing.
        /// </summary>
        public StorePnaSummary GetStorePnaSummary(StoreService storeService)
        {
            Logger.TraceInfo("Getting Store Pna summary");

            GetStorePnaServiceCommand getStorePnaServiceCommand = new GetStorePnaServiceCommand(storeService);

            CommandRunnerFactory.Create().RunCommand(getStorePnaServiceCommand);

            return getStorePnaServiceCommand.StorePnaSummary;
        }

        /// <summary>
        /// Persists the whole StoreService model. Nothing is read back, so callers who need the
        /// saved state must query again.
        /// </summary>
        public void SaveStoreObject(StoreService storeService)
        {
            Logger.TraceInfo("Saving Store {0}", storeService.VirtualPath);

            SaveStoreServiceObject saveStoreServiceObject = new SaveStoreServiceObject(storeService);

            CommandRunnerFactory.Create().RunCommand(saveStoreServiceObject);
        }

        #endregion

        #region Infra methods (Summary)

        /// <summary>
        /// The parameterless GetStoreServiceObject queries all stores. Each service is turned into
        /// a StoreSiteSummary by the ToStoreSummary extension and then materialised with ToList.
        /// </summary>
        public List<StoreSiteSummary> GetStores()
        {
            Logger.TraceInfo("Getting Stores list");

            GetStoreServiceObject getStoresCommand = new GetStoreServiceObject();

            CommandRunnerFactory.Create().RunCommand(getStoresCommand);

            var stores = getStoresCommand.StoreServices.ToStoreSummary().ToList();

            // ToList is required before this step because ForEach is a List method. Clearing here
            // means every returned summary starts with an empty StatusMessages collection.
            stores.ForEach(ResetSummaryStatus);

            return stores;
        }

        /// <summary>
        /// Uses the same query as GetStores but scoped to one site. Unlike GetStoreObject it uses
        /// FirstOrDefault, so several matches are tolerated: the first is returned, and null is
        /// returned if there are none.
        /// </summary>
        public StoreSiteSummary GetStore(IISSiteDetails issSiteDetails)
        {
            Logger.TraceInfo("Getting Stores list");

            GetStoreServiceObject getStoresCommand = new GetStoreServiceObject(issSiteDetails);

            CommandRunnerFactory.Create().RunCommand(getStoresCommand);

            var stores = getStoresCommand.StoreServices.ToStoreSummary().ToList();

            stores.ForEach(ResetSummaryStatus);

            return stores.FirstOrDefault();
        }

        /// <summary>
        /// Reads the summary through a dedicated summary command rather than converting a full
        /// StoreService. CreateStore and CreateAnonymousStore use it to re-read a store they have
        /// just created.
        /// </summary>
        public StoreSiteSummary GetSummary(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo("Getting Store summary");

            GetStoreServiceSummary getStoreSummaryCommand = new GetStoreServiceSummary(storeSiteDetails);

            CommandRunnerFactory.Create().RunCommand(getStoreSummaryCommand);

            var summary = getStoreSummaryCommand.StoreSummary;

            // The summary may be null here, which is why ResetSummaryStatus checks for null.
            ResetSummaryStatus(summary);

            return summary;
        }

        /// <summary>
        /// Clears StatusMessages in place on the given object. A null summary is ignored, so
        /// callers don't need to check it first.
        /// </summary>
        private void ResetSummaryStatus(StoreSiteSummary summary)
        {
            if (summary != null)
            {
                summary.StatusMessages.Clear();
            }
        }

        /// <summary>
        /// The endpoint list is returned exactly as the command filled it.
        /// </summary>
        public List<Endpoint> GetExternalEndpoints(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo("Getting Store external endpoints");

            GetExternalEndpointsCommand getExternalEndpointsCommand =
                new GetExternalEndpointsCommand(storeSiteDetails);

            CommandRunnerFactory.Create().RunCommand(getExternalEndpointsCommand);

            var endpoints = getExternalEndpointsCommand.Endpoints;

            return endpoints;
        }

        /// <summary>
        /// Returns virtual paths as strings, taken from the command's SiteSummaries property.
        /// </summary>
        public List<string> GetReceiverX1SiteVirtualPaths(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo("Getting Receiver X1 Sites for store");

            GetReceiverX1SitesCommand getX1SitesCommand =
                new GetReceiverX1SitesCommand(storeSiteDetails);

            CommandRunnerFactory.Create().RunCommand(getX1SitesCommand);

            var x1Sites = getX1SitesCommand.SiteSummaries;

            return x1Sites;
        }

        /// <summary>
        /// Returns the single X1 site path recorded for this store's native endpoints, as opposed
        /// to every candidate site listed by GetReceiverX1SiteVirtualPaths.
        /// </summary>
        public string GetX1EndpointSiteForStore(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo("Getting X1 site used in Store's X1 native endpoints");

            GetReceiverX1SiteForStoreCommand x1SiteCommand =
                new GetReceiverX1SiteForStoreCommand(storeSiteDetails);

            CommandRunnerFactory.Create().RunCommand(x1SiteCommand);

            var x1Site = x1SiteCommand.X1Site;

            return x1Site;
        }

        /// <summary>
        /// The order of steps matters. The summary can only be read after the create command has
        /// run, and ConfigureFarms needs that summary to get the store's default farmset.
        /// </summary>
        public void CreateStore(CreateStoreInfo createStoreInfo)
        {
            Logger.Info(string.Format(Resources.StoresBL_CreateStore_Creating_Store_Service,
                                      createStoreInfo.IISSiteDetails.FriendlyName));

            var command = new CreateStoreServiceCommand(createStoreInfo);
            CommandRunnerFactory.Create().RunCommand(command);

            var store = GetSummary(createStoreInfo.IISSiteDetails);

            ConfigureFarms(createStoreInfo, store);
        }

        /// <summary>
        /// Follows the same create, re-read and configure-farms sequence as CreateStore, differing
        /// only in the create command and the log message.
        /// </summary>
        public void CreateAnonymousStore(CreateStoreInfo createStoreInfo)
        {
            Logger.Info(string.Format(Resources.StoresBL_CreateStore_Creating_AnonymousStore_Service,
                                      createStoreInfo.IISSiteDetails.FriendlyName));

            var command = new CreateAnonymousStoreServiceCommand(createStoreInfo);
            CommandRunnerFactory.Create().RunCommand(command);

            var store = GetSummary(createStoreInfo.IISSiteDetails);

            ConfigureFarms(createStoreInfo, store);
        }

        /// <summary>
        /// Disabling and enabling subscriptions are two separate commands with no return value.
        /// </summary>
        public void DisableSubscriptions(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo(string.Format(Resources.StoresBL_DisableSubscriptions_Disabling_subscriptions_for_the_store_service, storeSiteDetails.FriendlyName));

            var command = new DisableSubscriptionsCommand(storeSiteDetails);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void EnableSubscriptions(IISSiteDetails storeSiteDetails)
        {
            Logger.TraceInfo(string.Format(Resources.StoresBL_EnableSubscriptions_Enabling_subscriptions_for_the_store_service, storeSiteDetails.FriendlyName));

            var command = new EnableSubscriptionsCommand(storeSiteDetails);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Applies only the generic applications options. No state is re-read afterwards.
        /// </summary>
        public void UpdateGenericApplications(IISSiteDetails iisSiteDetails, GenericApplicationsOptions genericApplicationsOptions)
        {
            Logger.Info(string.Format(Resources.StoresBL_UpdateGenericApplications_Updating_generic_applications_settings_for_the_store_service, iisSiteDetails.FriendlyName));
            
            var command = new UpdateGenericApplicationsCommand(iisSiteDetails, genericApplicationsOptions);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void UpdateSecureAccess(IISSiteDetails iisSiteDetails, SecureAccessOptions secureAccessOptions)
        {
            Logger.Info(string.Format(Resources.StoresBL_UpdateSecureAccess_Updating_Secure_Access_settings_for_the_store_service, iisSiteDetails.FriendlyName));

            var command = new UpdateSecureAccessCommand(iisSiteDetails, secureAccessOptions);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// The gateways sequence is handed to the command as is. This method neither materialises
        /// nor validates it.
        /// </summary>
        public void UpdateGateways(IISSiteDetails iisSiteDetails, IEnumerable<Gateway> gateways)
        {
            Logger.Info(string.Format(Resources.StoresBL_UpdateStoreGateways, iisSiteDetails.FriendlyName));

            UpdateGatewaysCommand updateGatewaysCommand = new UpdateGatewaysCommand(iisSiteDetails, gateways);

            CommandRunnerFactory.Create().RunCommand(updateGatewaysCommand);
        }

        /// <summary>
        /// Removes the store service for the site through a single command.
        /// </summary>
        public void RemoveService(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(string.Format(Resources.StoresBL_RemoveService_Removing_the_Store_Service,
                                      iisSiteDetails.FriendlyName));

            RemoveStoreCommand command = new RemoveStoreCommand(iisSiteDetails);
            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Runs three steps in order: save the farmset, update the CGE endpoints, and sync the
        /// optimal gateways for the farms now in the farmset.
        /// </summary>
        public void UpdateFarmSet(IISSiteDetails iisSiteDetails, Farmset farmset)
        {
            Logger.Info(Resources.StoresBL_UpdateFarmSet_Update_farmsets_for_the_store_service, iisSiteDetails.FriendlyName);

            // This command takes the site Id and VirtualPath separately instead of the whole
            // IISSiteDetails object.
            var updateFarmSetCommand = new UpdateFarmSetCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath, farmset);

            CommandRunnerFactory.Create().RunCommand(updateFarmSetCommand);

            // Receives this instance together with the farmset, so the endpoint update works with
            // the farmset that was just saved.
            CGEEndpointsUtilities.UpdateCGEEndpoints(iisSiteDetails, this, farmset);

            // Runs last, so it sees the farm list that was applied by the step above.
            SyncOptimalGatewaysForFarms(iisSiteDetails, farmset);
        }

        /// <summary>
        /// Logs the server URL alongside the store name, then passes both to the command.
        /// </summary>
        public void SetDSCGEEndpoints(IISSiteDetails iisSiteDetails, string serverUrl)
        {
            Logger.Info(Resources.StoresBL_SetDSCGEEndpoints, iisSiteDetails.FriendlyName, serverUrl);

            var command = new SetDSCGEEndpointsCommand(iisSiteDetails, serverUrl);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void RemoveDSCGEEndpoints(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.StoresBL_RemoveDSCGEEndpoints, iisSiteDetails.FriendlyName);

            var command = new RemoveDSCGEEndpointsCommand(iisSiteDetails);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Identifies the store by raw site id and virtual path instead of IISSiteDetails, and
        /// links it to the given X1 receiver path.
        /// </summary>
        public void SetReceiverX1NativeEndpoints(long siteId, string storeVirtualPath, string x1ReceiverVirtualPath)
        {
            Logger.Info(Resources.StoresBL_SetReceiverX1NativeEndpoints, storeVirtualPath);

            var command = new SetReceiverX1NativeEndpointsCommand(siteId, storeVirtualPath, x1ReceiverVirtualPath);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void RemoveReceiverX1NativeEndpoints(IISSiteDetails iisSiteDetails)
        {
            Logger.Info(Resources.StoresBL_RemoveDSCGEEndpoints, iisSiteDetails.FriendlyName);

            var command = new RemoveReceiverX1NativeEndpointsCommand(iisSiteDetails);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Links a store to an authentication service. Both sides are given as IISSiteDetails.
        /// </summary>
        public void SetStoreAuthentication(IISSiteDetails storeSiteDetails, IISSiteDetails authSiteDetails)
        {
            Logger.TraceInfo("StoresBL.SetStoreAuthentication: [Store: {0}] [Auth: {1}]", storeSiteDetails.FriendlyName, authSiteDetails.FriendlyName);

            var command = new SetStoreAuthenticationServiceCommand(storeSiteDetails, authSiteDetails);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Returns the HasUserMappings flag the command sets after running, looked up by site Id
        /// and VirtualPath.
        /// </summary>
        public bool GetHasUserMappings(IISSiteDetails iisSiteDetails)
        {
            Logger.TraceInfo("StoresBL.GetHasUserMappings: {0}", iisSiteDetails.FriendlyName);

            GetUserMappingsCommand command = new GetUserMappingsCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath);

            CommandRunnerFactory.Create().RunCommand(command);

            var result = command.HasUserMappings;

            return result;
        }

        /// <summary>
        /// Passes the enabled flag through to the command, which identifies the site by Id and
        /// VirtualPath.
        /// </summary>
        public void ConfigureKerberosDelegation(IISSiteDetails iisSiteDetails, bool isEnabled)
        {
            Logger.TraceInfo("StoresBL.ConfigureKerberosDelegation: [Store: {0}] [IsEnabled: {1}]", iisSiteDetails.FriendlyName, isEnabled);

            var command = new ConfigureKerberosDelegationCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath, isEnabled);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        public void SetSpecialFolderRedirection(IISSiteDetails iisSiteDetails, bool isEnabled)
        {
            Logger.TraceInfo("StoresBL.SetSpecialFolderRedirection: [Store: {0}] [IsEnabled: {1}]", iisSiteDetails.FriendlyName, isEnabled);

            var command = new SetSpecialFolderRedirectionCommand(iisSiteDetails, isEnabled);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// The isMandatory argument is what the log line reports as IsLockedDown.
        /// </summary>
        public void SetLockedDownStore(IISSiteDetails iisSiteDetails, bool isMandatory)
        {
            Logger.TraceInfo("StoresBL.SetLockedDownStore: [Store: {0}] [IsLockedDown: {1}]", iisSiteDetails.FriendlyName, isMandatory);

            var command = new SetLockedDownStoreCommand(iisSiteDetails, isMandatory);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Returns the Url property the command fills in for the site.
        /// </summary>
        public string GetDefaultIisSiteUrl(IISSiteDetails iisSiteDetails)
        {
            Logger.TraceInfo("StoresBL.GetDefaultIisSiteUrl: [Store: {0}]", iisSiteDetails.FriendlyName);

            var command = new GetDefaultIisSiteUrlCommand(iisSiteDetails);

            CommandRunnerFactory.Create().RunCommand(command);

            var result = command.Url;

            return result;
        }

        public void SetDefaultIisSiteUrl(IISSiteDetails iisSiteDetails, string destinationUrl)
        {
            // Null and empty destination URLs both appear in the log as the text "null". The
            // command still receives the original value.
            Logger.TraceInfo("StoresBL.SetDefaultIisSiteUrl: [Store: {0}] [Destination URL: {1}]", iisSiteDetails.FriendlyName, string.IsNullOrEmpty(destinationUrl) ? "null" : destinationUrl);

            var command = new SetDefaultIisSiteUrlCommand(iisSiteDetails, destinationUrl);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Makes the store's default farmset hold exactly the requested farms. For example, if the
        /// default farmset holds X and the request lists A and B, the result is A and B.
        /// </summary>
        private void ConfigureFarms(CreateStoreInfo createStoreInfo, StoreSiteSummary store)
        {
            var farmset = store.GetDefaultFarmSet();

            // Clearing first removes any farms the default farmset already held, so they don't
            // remain alongside the requested ones. The object from the summary is changed in
            // place.
            farmset.Farms.Clear();

            foreach (var farm in createStoreInfo.Farmset.Farms)
            {
                farmset.Farms.Add(farm);
            }

            // Goes through UpdateFarmSet, so newly created stores also get the CGE endpoint update
            // and the gateway sync.
            UpdateFarmSet(createStoreInfo.IISSiteDetails, farmset);
        }

        private void SyncOptimalGatewaysForFarms(IISSiteDetails iisSiteDetails, Farmset farmset)
        {
            // Keeps only the farm names. For example, farms named FarmA and FarmB become ["FarmA",
            // "FarmB"], and an empty farmset gives an empty array.
            var farmNames = farmset.Farms.Select(x => x.FarmName).ToArray();

            var command = new SyncOptimalGatewaysForFarmsCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath, farmNames);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Passes the farm and zone name lists unchanged to the command, which identifies the site
        /// by Id and VirtualPath. Unlike most methods here, it writes no log line.
        /// </summary>
        public void SetFarmsWithNullOptimalGateway(IISSiteDetails iisSiteDetails, List<string> farms, List<string> zones)
        {
            var command = new SetFarmsWithNullOptimalGatewayCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath, farms, zones);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// Same as SetFarmsWithNullOptimalGateway, but with no farm or zone lists. The command
        /// receives only the site Id and VirtualPath.
        /// </summary>
        public void SetAllFarmsWithNullOptimalGateway(IISSiteDetails iisSiteDetails)
        {
            var command = new SetAllFarmsWithNullOptimalGatewayCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath);

            CommandRunnerFactory.Create().RunCommand(command);
        }

        #endregion
    }
}
