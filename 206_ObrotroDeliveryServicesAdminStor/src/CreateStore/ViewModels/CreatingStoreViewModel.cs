/*
 * Runs the last step of the store-creation wizard. On a separate thread it builds a
 * CreateStoreInfo from the wizard's page view models and creates the store through IStoresBL. It
 * then reads back summaries and applies authentication methods, PNA access and remote access, plus
 * XML service farms on hosts that are not domain joined. The constructor copies references to the
 * other pages' view models and resolves the business-layer services from IoC. A PropertyChanged
 * subscription keeps IsAnonymous and IsWebReceiverDefaultSite in step with the service-location
 * page, and each later step reads state that an earlier step set.
 */
using FarmType = Obrotro.StoreFront.Model.Store.FarmType;
using TransportType = Obrotro.StoreFront.Model.Store.TransportType;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Resources = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Obrotro.DeliveryServices.Admin.Authentication.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class CreatingStoreViewModel : CreatingViewModel
    {
        /// <summary>
        /// References to the other wizard pages' view models, taken from CreateStoreViewModel in
        /// the constructor and read later on the creation thread.
        /// </summary>
        private readonly StoreServiceLocationViewModel serviceLocationViewModel;
        private readonly DeliveryControllersViewModel deliveryControllersViewModel;
        private readonly CreateWebReceiverViewModel createWebReceiverViewModel;
        private readonly RemoteAccessViewModel remoteAccessViewModel;
        private readonly AuthenticationMethodsViewModel authMethodsViewModel;
        private readonly WizardPageXenAppServicesViewModel xenAppServicesViewModel;
        private readonly SharedAuthenticationViewModel sharedAuthViewModel;
        private readonly WizardPageXMLServiceViewModel xmlServiceViewModel;

        /// <summary>
        /// Sets only the progress text; the page references and business-layer services stay
        /// unassigned, so store creation depends on the other constructor.
        /// </summary>
        public CreatingStoreViewModel()
        {
            ProgressText = Resources.WizardPageCreating_ProgressText;
            Logger.TraceInfo("Progress text: {0}", ProgressText);
        }

        public CreatingStoreViewModel(CreateStoreViewModel createStoreViewModel)
        {
            ProgressText = Resources.WizardPageCreating_ProgressText;

            serviceLocationViewModel = createStoreViewModel.ServiceLocation;
            // IsAnonymous and IsWebReceiverDefaultSite change only through this handler, so they
            // hold the last values the location page announced and stay false until it announces
            // one.
            serviceLocationViewModel.PropertyChanged += OnStoreServiceLocationViewModePropertyChanged;

            deliveryControllersViewModel = createStoreViewModel.DeliveryController.DeliveryControllersViewModel;
            createWebReceiverViewModel = createStoreViewModel.CreateWebReceiverViewModel;
            remoteAccessViewModel = createStoreViewModel.RemoteAccess.RemoteAccessViewModel;
            authMethodsViewModel = createStoreViewModel.AuthMethods.AuthenticationMethodsViewModel;
            sharedAuthViewModel = createStoreViewModel.AuthMethods.SharedAuthenticationViewModel;
            xenAppServicesViewModel = createStoreViewModel.XenAppServices;
            xmlServiceViewModel = createStoreViewModel.XMLService;

            // Resolved once here and used afterwards from the creation thread.
            WebReceiversBL = IoC.Resolve<IWebReceiversBL>();
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
            StoresBL = IoC.Resolve<IStoresBL>();

            Logger.TraceInfo("Progress text: {0}", ProgressText);
        }

        private IStoresBL StoresBL { get; set; }

        private IWebReceiversBL WebReceiversBL { get; set; }

        private IAuthenticationBL AuthenticationBL { get; set; }

        private CreateStoreInfo CreateStoreInfo { get; set; }

        /// <summary>
        /// Stays null for anonymous stores, because SetAuthSiteDetails returns before assigning it.
        /// </summary>
        private IISSiteDetails AuthSiteDetails { get; set; }

        private IISSiteDetails WebReceiverSiteDetails { get; set; }

        private bool IsAnonymous { get; set; }

        private bool IsWebReceiverDefaultSite { get; set; }

        private AuthenticationSiteSummary AuthenticationSiteSummary { get; set; }

        /// <summary>
        /// Casts CreatedObject, so it is null until CreateStore stores the summary returned by
        /// StoresBL.GetSummary.
        /// </summary>
        public StoreSiteSummary StoreSiteSummary
        {
            get { return (StoreSiteSummary)CreatedObject; }
        }

        /// <summary>
        /// Creation runs on a new named thread so the wizard page can keep showing its progress
        /// text while the store and IIS work runs.
        /// </summary>
        public override void OnShow()
        {
            var thread = new Thread(CreateStore) { Name = "Create Store Service" };
            thread.Start();
        }

        private void CreateStore()
        {
            try
            {
                // Must run first: it fills AuthSiteDetails and WebReceiverSiteDetails, which every
                // later step here reads.
                CreateStoreInfoModel();
                StoresBL.CreateStore(CreateStoreInfo);

                CreatedObject = StoresBL.GetSummary(CreateStoreInfo.IISSiteDetails);

                // Anonymous stores have no authentication service, so AuthenticationSiteSummary
                // stays null and that null is attached to the store summary.
                if (!IsAnonymous)
                {
                    AuthenticationSiteSummary = AuthenticationBL.GetSummary(AuthSiteDetails.Id, AuthSiteDetails.VirtualPath);
                }

                StoreSiteSummary.AuthSummary = AuthenticationSiteSummary;

                // Exactly one web receiver summary is added here, and ConfigureAuthMethods later
                // takes it with First().
                StoreSiteSummary.WebReceiverSummaries.Add(WebReceiversBL.GetSummary(WebReceiverSiteDetails));

                // Points the store's native endpoints at the new web receiver's virtual path, both
                // in the store configuration and in the summary.
                StoresBL.SetReceiverX1NativeEndpoints(StoreSiteSummary.IISSiteDetails.Id, StoreSiteSummary.IISSiteDetails.VirtualPath, WebReceiverSiteDetails.VirtualPath);
                StoreSiteSummary.X1NativeEndpointSite = WebReceiverSiteDetails.VirtualPath;

                Logger.TraceInfo("CreatingStoreViewModel.CreateStore: Store created with [FriendlyName: {0}] [ServiceID: {1}]", StoreSiteSummary.IISSiteDetails.FriendlyName, StoreSiteSummary.ServiceId);

                // These read StoreSiteSummary and AuthenticationSiteSummary, so they must follow
                // the summary calls above.
                ConfigureAuthMethods();
                ConfigurePnaAccess();
                ConfigureRemoteAccess();

                if (!AdminConsoleSnapIn.IsDomainJoinedHost)
                {
                    ConfigureXmlService();
                }

                StoresController.RefreshRoaming();
                RaiseCompleted();
            }
            catch (DeliveryServicesAdminException e)
            {
                Logger.LogException(e, Resources.CreatingStoreViewModel_CreateStore_An_error_occurred_while_creating_a_Store_Service);
                RaiseError(new WizardErrorEventArgs(e.Message));
            }
            catch (Exception e)
            {
                string message = Resources.CreatingStoreViewModel_CreateStore_An_error_occurred_while_creating_a_Store_Service;
                Logger.LogException(e, message);
                RaiseError(new WizardErrorEventArgs(message));
            }
        }

        /// <summary>
        /// Builds one Farm per controller listed on the XML service page and installs them on the
        /// store's authentication service, skipping anonymous stores and a missing summary. Port
        /// and SSLRelayPort are parsed with int.Parse, which throws FormatException on non-numeric
        /// text; that exception ends up in CreateStore's general catch.
        /// </summary>
        private void ConfigureXmlService()
        {
            if (IsAnonymous || StoreSiteSummary == null)
            {
                return;
            }

            AuthenticationService authServiceObj = AuthenticationBL.GetAuthServiceObject(StoreSiteSummary.IISSiteDetails.Id, StoreSiteSummary.AuthServiceVirtualPath);

            var farms = new Farms();
            foreach (var farmViewModel in xmlServiceViewModel.DeliveryControllersViewModel.DeliveryControllers)
            {
                var f = new Farm(farmViewModel.Name)
                    {
                        FarmType = PlatformFarmTypeToFarmType(farmViewModel.Platform.FarmType),
                        TransportType = XmlServiceTransportToTransportType(farmViewModel.TransportType),
                        AllFailedBypassDuration = farmViewModel.AllFailedBypassDuration,
                        BypassDuration = farmViewModel.BypassDuration,
                        LoadBalance = farmViewModel.LoadBalance,
                        MaxFailedServersPerRequest = farmViewModel.MaxFailedServersPerRequest,
                        Port = int.Parse(farmViewModel.Port),
                        TicketTimeToLive = farmViewModel.TicketTimeToLive,
                        SSLRelayPort = int.Parse(farmViewModel.SSLRelayPort)
                    };

                f.Servers.AddRange(farmViewModel.Servers);
                f.Zones.AddRange(farmViewModel.Zones);

                farms.Add(f);
            }

            AuthenticationBL.InstallXMLServiceAuth(authServiceObj, farms);
        }

        /// <summary>
        /// Maps each listed platform farm type to the store model member of the same name, and any
        /// other value falls back to XenApp; for example AppController maps to AppController.
        /// </summary>
        private FarmType PlatformFarmTypeToFarmType(Wing.Model.FarmType type)
        {
            var farmType = FarmType.XenApp;
            switch (type)
            {
                case Wing.Model.FarmType.AppController:
                    farmType = FarmType.AppController;
                    break;
                case Wing.Model.FarmType.XenApp:
                    farmType = FarmType.XenApp;
                    break;
                case Wing.Model.FarmType.RalveVan:
                    farmType = FarmType.RalveVan;
                    break;
                case Wing.Model.FarmType.VDIinaBox:
                    farmType = FarmType.VDIinaBox;
                    break;
            }
            return farmType;
        }

        /// <summary>
        /// SSL relay maps to SSL. Any unlisted value falls back to HTTP.
        /// </summary>
        private TransportType XmlServiceTransportToTransportType(XmlServiceTransport transportType)
        {
            var transport = TransportType.HTTP;
            switch (transportType)
            {
                case XmlServiceTransport.HTTP:
                    transport = TransportType.HTTP;
                    break;
                case XmlServiceTransport.HTTPS:
                    transport = TransportType.HTTPS;
                    break;
                case XmlServiceTransport.SslRelay:
                    transport = TransportType.SSL;
                    break;
            }
            return transport;
        }

        /// <summary>
        /// The two Set calls must come first because the initializer reads AuthSiteDetails and
        /// WebReceiverSiteDetails. AuthVirtualPath is null for anonymous stores, and application
        /// synchronization is always skipped.
        /// </summary>
        private void CreateStoreInfoModel()
        {
            SetAuthSiteDetails();
            SetWebReceiverSiteDetails();

            var createStoreInfo = new CreateStoreInfo(serviceLocationViewModel.HostBaseUrl, serviceLocationViewModel.SelectedIISSite)
            {
                IISSiteDetails = serviceLocationViewModel.GetIISDetails(),
                Farmset = GetDeliveryControllerSettings(),
                EnableSynchronization = ApplicationSyncronizationOption.Skip,
                IsAnonymous = IsAnonymous,
                AuthVirtualPath = IsAnonymous ? null : AuthSiteDetails.VirtualPath,
                WebReceiverVirtualPath = WebReceiverSiteDetails.VirtualPath,
                IsWebReceiverDefaultSite = IsWebReceiverDefaultSite
            };

            CreateStoreInfo = createStoreInfo;
        }

        /// <summary>
        /// Shared authentication reuses the IIS location of the service chosen on the shared-auth
        /// page; otherwise a new location is derived from the store's friendly name and the
        /// resource folder templates.
        /// </summary>
        private void SetAuthSiteDetails()
        {
            if (IsAnonymous)
            {
                return;
            }

            AuthServiceLocationViewModel authViewModel;
            if (sharedAuthViewModel.IsSharedAuth)
            {
                authViewModel = new AuthServiceLocationViewModel(sharedAuthViewModel.SelectedAuthenticationSummary);
            }
            else
            {
                authViewModel = new AuthServiceLocationViewModel();
                authViewModel.Configure(serviceLocationViewModel.FriendlyName, Resources.AuthServiceLocationViewModel_VirtualFolderTemplate_Suffix, Resources.AuthServiceLocationViewModel_VirtualFolder_Template);
            }

            AuthSiteDetails = authViewModel.GetIISDetails();
        }

        /// <summary>
        /// Configures the web receiver page's location view model in place from the store's
        /// friendly name, then reads its IIS details.
        /// </summary>
        private void SetWebReceiverSiteDetails()
        {
            WebReceiverServiceLocationViewModel webViewModel = createWebReceiverViewModel.ServiceLocation;
            webViewModel.Configure(serviceLocationViewModel.FriendlyName, Resources.SiteLocationViewModel_VirtualFolderTemplate_Suffix, Resources.SiteLocationViewModel_VirtualFolderTemplate_For_Override_StoreName);
            WebReceiverSiteDetails = webViewModel.GetIISDetails();
        }

        /// <summary>
        /// Copies each delivery controller's Farm into a new Farmset; with no controllers the set
        /// is empty.
        /// </summary>
        private Farmset GetDeliveryControllerSettings()
        {
            var farmset = new Farmset();
            foreach (var delCtrl in deliveryControllersViewModel.DeliveryControllers)
            {
                farmset.Farms.Add(delCtrl.Farm);
            }

            return farmset;
        }

        /// <summary>
        /// Applies the chosen packages to the authentication service, then gives the web receiver
        /// every protocol that is enabled and displayed, except HttpBasic, which is matched
        /// case-insensitively. The receiver's method list is replaced rather than merged, so it
        /// matches what was written.
        /// </summary>
        private void ConfigureAuthMethods()
        {
            if (IsAnonymous)
            {
                return;
            }

            // configure auth service
            AuthenticationExtensions.ConfigurePackages(AuthenticationSiteSummary, authMethodsViewModel);

            // configure web receiver service
            var protocols = AuthenticationSiteSummary.Protocols.Where(protocol => protocol.Enabled && protocol.Display && !protocol.ProtocolChoice.Equals("HttpBasic", StringComparison.OrdinalIgnoreCase)).Select(protocol => protocol.ProtocolChoice).ToList();

            WebReceiverSiteSummary webReceiver = StoreSiteSummary.WebReceiverSummaries.First();
            WebReceiversBL.SetAuthenticationMethods(webReceiver.IISSiteDetails, protocols);
            webReceiver.AuthenticationMethodNamesList.Clear();
            webReceiver.AuthenticationMethodNamesList.AddRange(protocols);
        }

        /// <summary>
        /// Applies the legacy PNA settings from the services page and copies the enabled flag onto
        /// the summary.
        /// </summary>
        private void ConfigurePnaAccess()
        {
            LegacySupportUtilities.ConfigurePnaAccess(StoreSiteSummary, xenAppServicesViewModel.IsXenAppServicesEnabled, xenAppServicesViewModel.IsDefaultStore);
            StoreSiteSummary.IsPnaSupportEnabled = xenAppServicesViewModel.IsXenAppServicesEnabled;
        }

        /// <summary>
        /// With remote access off, only the store's account is loaded into the summary. Otherwise
        /// the gateways are applied and the roaming cache is refreshed so the new service and its
        /// account can be fetched. The account's remote access type is then set, and for FullVPN a
        /// VPN service is added and referenced before the account is saved.
        /// </summary>
        private void ConfigureRemoteAccess()
        {
            Logger.TraceInfo("Called [CreatingStoreViewModel:ConfigureRemoteAccess]");
            if (IsAnonymous || StoreSiteSummary == null)
            {
                return;
            }

            IRoamingBL roaming = IoC.Resolve<IRoamingBL>();

            if (!remoteAccessViewModel.IsRemoteAccessEnabled)
            {
                StoreSiteSummary.Account = StoresController.GetAccountFromService(StoreSiteSummary.IISSiteDetails.GetServiceRef());
                return;
            }

            Logger.TraceInfo("[CreatingStoreViewModel:ConfigureRemoteAccess] New Store '{0}' ({1})", StoreSiteSummary.IISSiteDetails.FriendlyName, StoreSiteSummary.ServiceUrlName);
            remoteAccessViewModel.SetStore(StoreSiteSummary);
            remoteAccessViewModel.UpdateStoreGateways();

            // Ensure the service is cached in Roaming Model so we can load/update account.
            StoresController.RefreshRoaming();

            // Get the service and account to be updated.
            ServiceDTO service = StoresController.GetService(StoreSiteSummary.IISSiteDetails.GetServiceRef());
            AccountDto account = StoresController.GetAccountFromService(StoreSiteSummary.IISSiteDetails.GetServiceRef());

            // Update the account's remote access setting.
            Logger.TraceInfo("[CreatingStoreViewModel:ConfigureRemoteAccess] Setting store account RemoteAccess to '{0}'", remoteAccessViewModel.SelectedRemoteAccessType.RemoteAccessType);
            account.RemoteAccessType = remoteAccessViewModel.SelectedRemoteAccessType.RemoteAccessType;

            // If accounts remoteAccess is set to FullVPN, we need to create the store VPN service and signify it in the store account's AnnotatedServices list. 
            if (account.RemoteAccessType == RemoteAccessTypeDto.FullVPN)
            {
                ServiceDTO vpnServiceDto = StoreServiceUtilities.CreateVPNServiceDto(service, StoreSiteSummary);

                Logger.TraceInfo("[CreatingStoreViewModel:ConfigureRemoteAccess] Adding VPN service '{0}' for store", vpnServiceDto.ServiceRef);
                roaming.AddService(vpnServiceDto);
                Logger.TraceInfo("Store VPN Service Created: {0}", vpnServiceDto.ServiceRef);

                account.AnnotatedServices.Add(new AnnotatedServiceDto { ServiceRef = vpnServiceDto.ServiceRef });
            }

            // Saved after any AnnotatedServices addition, so the new VPN reference is stored with
            // the account.
            roaming.UpdateAccount(account);
            StoreSiteSummary.Account = account;

            StoreSiteSummary.UpdateServicesAboutAuthChange();

            // Inform gateways page that association was changed. so, store is enabled for any associated gateways
            remoteAccessViewModel.RaiseGatewaysAssociationChangedEvent();
        }

        /// <summary>
        /// Reacts only to the two named properties and ignores other changes from the location
        /// page.
        /// </summary>
        private void OnStoreServiceLocationViewModePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsAnonymousStore")
            {
                IsAnonymous = serviceLocationViewModel.IsAnonymousStore;
            }

            if (e.PropertyName == "IsWebReceiverDefaultSite")
            {
                IsWebReceiverDefaultSite = serviceLocationViewModel.IsWebReceiverDefaultSite;
            }
        }
    }
}
