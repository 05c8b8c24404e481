/*
 * Provides roaming administration as one method per task: feature installation, authentication
 * certificates, import of a gateway configuration document, beacons, gateways, services, accounts
 * and store optimal gateways. Each public method either names a cmdlet with a parameter dictionary
 * or builds a typed command object, then hands it to a runner. Most use the inherited RunCommand,
 * but the certificate update, configuration import and merchandising methods run through a fresh
 * runner from CommandRunnerFactory.Create(). Typed commands expose their output as properties,
 * which are read only after the run returns. The host base URI and site id are resolved through
 * IoC the first time either is read and then cached for the instance, so the constructor itself
 * resolves and runs nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.RoamingModel.Commands;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Extensions;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using IISSiteDetails = Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell
{
    using System.Threading;
using Obrotro.DeliveryServices.Admin.RoamingModel.Properties;

    /// <summary>
    /// Business logic wrapper for Obrotro Roaming functionality
    /// </summary>
    public class RoamingBL : PowerShellModule, IRoamingBL
    {
        #region Static Fields & Constants

        /// <summary>
        /// IIS site id cached by EnsureInitialized. Read it only through SiteId so that the lookup
        /// runs first.
        /// </summary>
        private long siteId;
        /// <summary>
        /// Base host URI cached together with siteId. Read it only through HostBaseUrl, since the
        /// field stays null until the lookup has run.
        /// </summary>
        private string hostBaseUrl;
        /// <summary>
        /// Holds 0 until the lookup has stored both values, then 1. It is an int rather than a bool
        /// so that Interlocked.Exchange can write it.
        /// </summary>
        private int initialized;

        /// <summary>
        /// Virtual path sent with Install-DSRoamingFeature.
        /// </summary>
        private const string DefaultRoamingVirtualPath = "/Obrotro/Roaming";
        /// <summary>
        /// Virtual path sent with Install-DSAGDiscoverFeature.
        /// </summary>
        private const string DefaultAGDiscoverVirtualPath = "/AGServices";

        #endregion


        #region Constructor


        /// <summary>
        /// Initializes a new instance of the <see cref="RoamingBL"/> class.
        /// </summary>
        /// <param name="commandRunnerFactory">The command runner factory.</param>
        public RoamingBL(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed RoamingBL");
            Name = "RoamingModule";
            ModuleFile = @"Cmdlets\RoamingRecordsModule.psm1";
        }

        #endregion

        #region Properties

        private string HostBaseUrl
        {
            get
            {
                // The first read of either property may resolve IUtilitiesBL from the container
                // and call GetBaseHostUri. IUtilitiesBL must therefore be registered before either
                // install method runs.
                EnsureInitialized();
                return hostBaseUrl;
            }
        }

        private long SiteId
        {
            get
            {
                EnsureInitialized();
                return siteId;
            }
        }

        private void EnsureInitialized()
        {
            // Only a call that finds the flag still at 0 performs the lookup. Once the flag is 1,
            // later calls return at once.
            if (initialized == 0)
            {
                IUtilitiesBL utilitiesBl = IoC.Resolve<IUtilitiesBL>();
                string siteUri;
                long sid;
                // The URI and the site id come out of the same call, so they are cached as a pair.
                utilitiesBl.GetBaseHostUri(out siteUri, out sid);
                Interlocked.Exchange(ref hostBaseUrl, siteUri);
                Interlocked.Exchange(ref siteId, sid);
                // The flag is written last, after both values, so the instance is marked
                // initialized only once its fields are stored.
                Interlocked.Exchange(ref initialized, 1);
            }
        }

        #endregion


        /// <summary>
        /// Installs the Roaming Feature for the current store provided.
        /// </summary>
        /// <returns>True if there were no conflicts and was succesfully installed, otherwise false.</returns>
        [Localizable(false)]
        public bool InstallRoamingFeature()
        {
            Logger.TraceInfo("Install roaming feature - begin");

            // new Uri throws on a relative or malformed base URI before any cmdlet runs, so a bad
            // host value stops the install.
            Uri hostUri = new Uri(HostBaseUrl);
            // Uri normalizes the scheme to lowercase, so comparing it with the constant is exact.
            // For example, a base URI with scheme https gives UseHttps true, while http gives
            // false.
            bool secured = hostUri.Scheme == Uri.UriSchemeHttps;

            // The dictionary keys must match the cmdlet's parameter names. SiteId and the scheme
            // flag both come from the cached host lookup.
            var result = RunCommandSingleResult("Install-DSRoamingFeature", new Dictionary<string, object>
                                                                                {
                                                                                    { "SiteId", SiteId },
                                                                                    { "VirtualPath", DefaultRoamingVirtualPath },
                                                                                    { "UseHttps", secured }
                                                                                });

            // A null result counts as not created. A result whose BaseObject is not a bool makes
            // the cast throw InvalidCastException instead of returning false.
            var created = result != null && (bool)result.BaseObject;

            Logger.TraceInfo("Install roaming feature newly created: {0} - finish", created);

            return created;
        }

        /// <summary>
        /// Installs the AG Discover Feature for the current store provided.
        /// </summary>
        /// <returns>True if there were no conflicts and was succesfully installed, otherwise false.</returns>
        [Localizable(false)]
        public bool InstallAGDiscoverFeature()
        {
            Logger.TraceInfo("Install AGDiscover feature - begin");

            // Uses the same scheme test as InstallRoamingFeature. Only the cmdlet name and the
            // virtual path differ.
            Uri hostUri = new Uri(HostBaseUrl);
            bool secured = hostUri.Scheme == Uri.UriSchemeHttps;

            var result = RunCommandSingleResult("Install-DSAGDiscoverFeature", new Dictionary<string, object>
                                                                                {
                                                                                    { "SiteId", SiteId },
                                                                                    { "VirtualPath", DefaultAGDiscoverVirtualPath },
                                                                                    { "UseHttps", secured }
                                                                                });

            // Follows the same rule as the roaming install: null gives false, and a non-bool
            // BaseObject throws.
            var created = result != null && (bool)result.BaseObject;

            Logger.TraceInfo("Install AGDiscover feature newly created: {0} - finish", created);

            return created;
        }

        /// <summary>
        /// Get the Roaming Service summary
        /// </summary>
        /// <returns></returns>
        public RoamingSiteSummary GetRoamingSite()
        {
            Logger.TraceInfo("Get roaming site - begin");
            // The run fills RoamingService, which can only be read after RunCommand returns.
            var command = new GetRoamingService();
            RunCommand(command);

            Logger.TraceInfo("Get roaming site - finish");

            // ToRoamingSummary, an extension method from the Extensions namespace, converts the
            // service into the summary returned to the caller.
            var summary = command.RoamingService.ToRoamingSummary();

            return summary;

        }

        #region Certificate - Roaming related

        /// <summary>
        /// Adds the authentication certificate to the roaming service.
        /// </summary>
        /// <param name="authServiceId">The authentication service id.</param>
        /// <param name="authServiceTokenIssuerUrl">The authentication service token issuer URL.</param>
        /// <param name="authServiceTokenCertificateId">The authentication service token certificate id.</param>
        /// <param name="authServiceTokenCertificate">The authentication service token certificate.</param>
        [Localizable(false)]
        public void AddAuthenticationCertificate(
            string authServiceId,
            string authServiceTokenIssuerUrl,
            string authServiceTokenCertificateId,
            ICertificate authServiceTokenCertificate)
        {
            Logger.TraceInfo("Roaming: AddRoamingAuthenticationCertificate authServiceId:{0}, authServiceTokenIssuerUrl:{1} authServiceCertId:{2}",
                             authServiceId, authServiceTokenIssuerUrl, authServiceTokenCertificateId);

            // Only the certificate's thumbprint is sent, so authServiceTokenCertificate must be
            // non-null. Note that authServiceId goes out under the key AuthProducerServiceId.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"AuthProducerServiceId", authServiceId},
                {"AuthCertificateId", authServiceTokenCertificateId},
                {"AuthCertificateThumbprint", authServiceTokenCertificate.Thumbprint},
                {"TokenIssuerUrl", authServiceTokenIssuerUrl}                
            };
            
            // Runs by cmdlet name with the dictionary above. No result is read back, so success is
            // known only from the absence of an exception.
            RunCommand("Add-DSRoamingAuthenticationCertificate", parameters);
        }

        /// <summary>
        /// Updates the authentication certificate on the roaming service.
        /// (Only the certificate thumbprint can be updated)
        /// </summary>
        /// <param name="authServiceTokenCertificateId">The authentication service token certificate id.</param>
        /// <param name="authServiceTokenCertificate">The authentication service token certificate.</param>
        public void UpdateAuthenticationCertificate(
            string authServiceTokenCertificateId,
            ICertificate authServiceTokenCertificate)
        {
            Logger.TraceInfo("Updating Authentication certificate for the Roaming service.");

            // The namespace prefix is needed because inside this method the bare name would
            // resolve to the method itself, not to the command type.
            var updateCertificateCommand = new Commands.UpdateAuthenticationCertificate(
                authServiceTokenCertificateId,
                authServiceTokenCertificate);

            // Runs through a fresh runner from the factory rather than the inherited RunCommand.
            // The import and merchandising methods below do the same.
            CommandRunnerFactory.Create().RunCommand(updateCertificateCommand);
        }

        #endregion


        #region NetScaler Import

        public NetScalerConfigurationDocument ReadNetScalerConfiguration(string filePath)
        {
            Logger.TraceInfo(string.Format("Read in NetScaler Configuration file from {0}", filePath));
            // The run fills the command's configuration property, which is returned. That document
            // can then be passed to TestSecureTicketAuthorities and to the test and import
            // methods.
            var command = new ReadNetScalerConfigurationCommand(filePath);
            CommandRunnerFactory.Create().RunCommand(command);
            return command.NetScalerConfiguration;
        }

        public List<StaValidationStatus> TestSecureTicketAuthorities(NetScalerConfigurationDocument document)
        {
            Logger.TraceInfo("Testing Secure Ticket Authorities.");

            // Returns the status list the command holds after its run.
            var command = new TestSecureTicketAuthoritiesCommand(document);
            CommandRunnerFactory.Create().RunCommand(command);
            return command.StaValidationStatuses;
        }

        public DocumentValidation TestImportNetScalerConfiguration(NetScalerConfigurationDocument document, bool ignoreStaErrors = false,
            RoamingGateway gatewayToOverwrite = null, string callbackUrl = null)
        {
            Logger.TraceInfo("Testing import of NetScaler Configuration");

            // The third constructor argument is true here and false in
            // ImportNetScalerConfiguration, and createNew is fixed to false. Otherwise both
            // methods pass the same arguments and return the command's ValidationDocument.
            var command = new ImportNetScalerConfigurationCommand(document, ignoreStaErrors, true, gatewayToOverwrite, false, callbackUrl);
            CommandRunnerFactory.Create().RunCommand(command);
            return command.ValidationDocument;
        }

        public DocumentValidation ImportNetScalerConfiguration(
            NetScalerConfigurationDocument document,
            bool ignoreStaErrors = false,
            RoamingGateway gatewayToOverwrite = null,
            bool createNew = false,
            string callbackUrl = null)
        {
            Logger.TraceInfo("Importing NetScaler Configuration");

            // createNew and the third argument are the only inputs that differ from the test run
            // above. The caller reads the returned ValidationDocument to learn the outcome.
            var command = new ImportNetScalerConfigurationCommand(document, ignoreStaErrors, false, gatewayToOverwrite, createNew, callbackUrl);
            CommandRunnerFactory.Create().RunCommand(command);
            return command.ValidationDocument;
        }

        #endregion


        #region Merchandising Servers

        /// <summary>
        /// Updates the merchandising servers.
        /// </summary>
        public void UpdateMerchandisingServers(IISSiteDetails iisSiteDetails, IEnumerable<string> servers)
        {
            Logger.TraceInfo(Resources.AuthenticationBL_UpdateMerchandisingServers_Updating_Merchandising_Servers_list_for_the_Authentication_Service);
            // The logged text comes from a resource key shared with authentication code. The
            // command receives the IIS site details and the server sequence exactly as given.
            CommandRunnerFactory.Create().RunCommand(new UpdateMerchandisingServersCommand(iisSiteDetails, servers));
        }

        #endregion

        
        public void SetExternalBeacons(List<BeaconDTO> beacons)
        {
            Logger.TraceInfo("Update Beacons");
            // The whole beacon list goes to a single command run rather than one run per beacon.
            var command = new SetExternalBeaconsCommand(beacons);
            RunCommand(command);
        }


        public void SetInternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("Set internal beacon");
            var command = new SetInternalBeaconCommand(beacon);
            RunCommand(command);
        }


        public void AddExternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("Add external beacon");
            var command = new AddExternalBeaconCommand(beacon);
            RunCommand(command);
        }

        public void AddBeaconsFromGateways(List<GatewayDTO> gateways)
        {
            Logger.TraceInfo("Add beacons from gateways");
            // Gateways are passed instead of beacons, and the command gets the list as given in
            // one run.
            var command = new AddBeaconsFromGatewaysCommand(gateways);
            RunCommand(command);
        }

        #region Gateway Related

        /// <summary>
        /// Add a new HDX Gateway
        /// </summary>
        /// <param name="gateway"></param>
        public void AddHDXGateway(GatewayDTO gateway)
        {
            Logger.TraceInfo("Add HDX Routing Gateway");

            // HDX, V9 and V10 gateways use three separate command types, so the method called
            // decides which kind of gateway is added.
            AddHDXGatewayCommand command = new AddHDXGatewayCommand(gateway);
            RunCommand(command);
        }

        public List<GatewayDTO> GetGateways(bool includeHDXGateways)
        {
            // includeHDXGateways is passed straight to the command. The helper logs
            // Gateways.Count, so that list must be non-null after the run.
            var command = RunGetGatewaysCommand(includeHDXGateways);
            return command.Gateways;
        }

        /// <summary>
        /// Add a new Version 9 remote access gateway
        /// </summary>
        /// <param name="gateway"></param>
        public void AddV9Gateway(GatewayDTO gateway)
        {
            Logger.TraceInfo("Add V9 Gateway");

            // Differs from AddV10Gateway only in the command type built.
            var command = new AddV9GatewayCommand(gateway);
            RunCommand(command);
        }

        /// <summary>
        /// Add a new Version 10 remote access gateway
        /// </summary>
        /// <param name="gateway"></param>
        public void AddV10Gateway(GatewayDTO gateway)
        {
            Logger.TraceInfo("Add V10 Gateway");

            var command = new AddV10GatewayCommand(gateway);
            RunCommand(command);
        }

        public void UpdateGateway(GatewayDTO gateway)
        {
            var command = new UpdateGatewayCommand(gateway);
            RunCommand(command);
        }

        public void RemoveGateway(GatewayDTO gateway)
        {
            // gateway must be non-null, because its ID is read for the log before the command is
            // built.
            Logger.TraceInfo("Remove gateway with Id {0}", gateway.ID);
            var command = new RemoveGatewayCommand(gateway);
            RunCommand(command);
        }
        #endregion

        #region Service Related

        public void AddService(ServiceDTO newService)
        {
            Logger.TraceInfo("Add service");

            // The add runs first, then an update with the same DTO. That update's Updated flag is
            // not read here, unlike in UpdateService.
            AddServiceCommand command = new AddServiceCommand(newService);
            RunCommand(command);

            UpdateServiceCommand whatever = new UpdateServiceCommand(newService);
            RunCommand(whatever);
        }

        public void RemoveService(ServiceDTO service)
        {
            var command = new RemoveServiceCommand(service);
            RunCommand(command);
        }

        #endregion

        #region Account Related

        /// <summary>
        /// Gets the Account details.
        /// </summary>
        /// <returns></returns>
        public AccountDto GetAccount(string accountId)
        {
            Logger.TraceInfo("Get Account '{0}' - begin", accountId);

            // The run fills Account, which is logged through its ToString and then returned as is.
            GetAccountCommand command = new GetAccountCommand(accountId);
            RunCommand(command);

            AccountDto account = command.Account;

            Logger.TraceInfo("Get Account finish - {0}", account);

            return account;
        }

        /// <summary>
        /// Updates the service.
        /// </summary>
        /// <param name="service">The Service to update.</param>
        public bool UpdateService(ServiceDTO service)
        {
            // The helper logs before and after the run. The value returned is the command's
            // Updated flag after the run.
            UpdateServiceCommand command = RunUpdateServiceCommand(service);

            return command.Updated;
        }

        public void SetAccounts(List<AccountDto> accounts)
        {
            // accounts.Count is read for the log, so a null list throws before any command is
            // built.
            Logger.TraceInfo("Update Accounts {0} - begin", accounts.Count);

            SetAccountsCommand command = new SetAccountsCommand(accounts);
            RunCommand(command);

            Logger.TraceInfo("Update Accounts - end");
        }

        public void UpdateAccount(AccountDto account)
        {
            // account must be non-null, because its Id is read for the log first.
            Logger.TraceInfo("Update Account '{0}' - begin", account.Id);
            UpdateAccountCommand command = new UpdateAccountCommand(account);
            RunCommand(command);

            Logger.TraceInfo("Update Service finish");
        }

        public void AddOrUpdateAccount(AccountDto newAccount)
        {
            // Reads the full account list in its own run, separate from the update or set that
            // follows.
            List<AccountDto> currentAccounts = RunGetAccountsCommand().Accounts;

            // If an account with the same Id exists, the new one is routed to UpdateAccount and
            // the method returns. For example, with current ids A and B, a new account B is
            // updated, while a new account C produces the list A, B, C for SetAccounts.
            if (currentAccounts.Any(acc => acc.Id == newAccount.Id))
            {
                UpdateAccount(newAccount);
                return;
            }

            // Builds a new list from the current accounts with newAccount appended last. The list
            // returned by the read command is therefore not modified.
            var accountsToSet = new List<AccountDto>(currentAccounts) { newAccount };

            SetAccounts(accountsToSet);
        }

        public void SetAccountRemoteAccessType(string serviceRef, RemoteAccessTypeDto remoteAccessType)
        {
            // serviceRef selects the account, and the remote access type is passed through
            // unchanged.
            SetAccountRemoteAccessCommand command = new SetAccountRemoteAccessCommand(serviceRef, remoteAccessType);
            RunCommand(command);
        }

        /// <summary>
        /// This method and the next two each set a different updater option for the account named
        /// by serviceRef: a set of plugin ids, a single server URL, or no updates at all.
        /// </summary>
        public void SetAccountReceiverObrotroUpdater(string serviceRef, IEnumerable<Guid> pluginIds)
        {
            SetAccountReceiverObrotroUpdaterCommand command = new SetAccountReceiverObrotroUpdaterCommand(serviceRef, pluginIds);
            RunCommand(command);
        }

        public void SetAccountReceiverMerchandisingServerUpdater(string serviceRef, string serverUrl)
        {
            SetAccountReceiverMerchandisingServerUpdaterCommand command = new SetAccountReceiverMerchandisingServerUpdaterCommand(serviceRef, serverUrl);
            RunCommand(command);
        }

        public void SetAccountNoReceiverUpdater(string serviceRef)
        {
            SetAccountNoReceiverUpdatesCommand command = new SetAccountNoReceiverUpdatesCommand(serviceRef);
            RunCommand(command);
        }

        #endregion

        #region Remove Store

        /// <summary>
        /// Removes the store from roaming services and accounts.
        /// </summary>
        public void RemoveStoreFromServicesAndAccounts(IISSiteDetails iisSiteDetails)
        {
            // The IIS site details identify the store to take out of the services and accounts.
            var command = new RemoveStoreFromServicesAndAccountsCommand(iisSiteDetails);
            RunCommand(command);
        }

        #endregion

        public void SetServiceGateways(string serviceRef, IList<GatewayDTO> gateways)
        {
            // serviceRef names the service, and the gateway list is handed to one command as
            // given.
            var command = new SetServiceGatewaysCommand(serviceRef, gateways);
            RunCommand(command);
        }

        public void AddStoreOptimalGateway(long siteId, string virtualPath, string gatewayId, List<string> farms, bool useTwoTickets, bool enabledOnDirectAccess, List<string> zones = null)
        {
            // siteId here is the caller's parameter and shadows the cached field, so these store
            // methods never trigger the host lookup. zones defaults to null and is passed through
            // unchanged.
            var command = new AddStoreOptimalGatewayCommand(siteId, virtualPath, gatewayId, farms, useTwoTickets, enabledOnDirectAccess, zones);
            RunCommand(command);
        }

        public void RemoveStoreOptimalGateway(long siteId, string virtualPath, string gatewayId)
        {
            // The gateway is identified by site, virtual path and gateway id together.
            var command = new RemoveStoreOptimalGatewayCommand(siteId, virtualPath, gatewayId);
            RunCommand(command);
        }

        public void RemoveAllStoreOptimalGateway(long siteId, string virtualPath)
        {
            // Takes only the site and virtual path, with no gateway id, unlike
            // RemoveStoreOptimalGateway.
            var command = new RemoveAllStoreOptimalGatewayCommand(siteId, virtualPath);
            RunCommand(command);
        }


        #region Private helper methods
        /// <summary>
        /// Used by GetGateways. It returns the whole command so the caller reads Gateways from it.
        /// </summary>
        private GetGatewaysCommand RunGetGatewaysCommand(bool includeHDXGateways)
        {
            Logger.TraceInfo("List Gateways - begin");
            GetGatewaysCommand command = new GetGatewaysCommand(includeHDXGateways);
            RunCommand(command);

            Logger.TraceInfo("List Gateways finish - {0}", command.Gateways.Count);

            return command;
        }

        /// <summary>
        /// Used by UpdateService. service must be non-null, because service.ID is logged before the
        /// command is built.
        /// </summary>
        private UpdateServiceCommand RunUpdateServiceCommand(ServiceDTO service)
        {
            Logger.TraceInfo("Update Service '{0}' - begin", service.ID);
            UpdateServiceCommand command = new UpdateServiceCommand(service);
            RunCommand(command);

            Logger.TraceInfo("Update Service finish - {0}", command.Updated);

            return command;
        }

        /// <summary>
        /// Used by AddOrUpdateAccount. Accounts is read for the count log right after the run, so
        /// it must be non-null there as well.
        /// </summary>
        private GetAccountsCommand RunGetAccountsCommand()
        {
            Logger.TraceInfo("List Accounts - begin");
            GetAccountsCommand command = new GetAccountsCommand();
            RunCommand(command);

            Logger.TraceInfo("List Accounts finish - {0}", command.Accounts.Count);
            return command;
        }

        private GetRoamingServiceSummaryCommand RunGetRoamingSite()
        {
            Logger.TraceInfo("Get roaming site - begin");
            var command = new GetRoamingServiceSummaryCommand();
            RunCommand(command);

            Logger.TraceInfo("Get roaming site - finish");

            return command;
        }
        #endregion

    }
}
