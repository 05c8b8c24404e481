/*
 * Backs a WPF store overview view. Assigning StoreSiteSummary copies its fields into
 * change-notifying properties, then rebuilds every derived collection and key/value list the view
 * binds to. Each derived list is cleared and refilled in place, so bound views keep the same
 * instances created in the constructor. The rebuild runs in a fixed order: scalar properties,
 * status messages, overview rows, delivery controllers, web receiver sites, remote access rows,
 * and last the details tab view model. Remote access rows take beacon data from BeaconsController
 * and gateway data from StoresController, keeping only gateways the store's service references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class StoreOverviewViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Readonly and exposed through StatusMessages, so views bind to this one instance;
        /// SetStatusMessageContent clears and refills it rather than replacing it.
        /// </summary>
        private readonly ObservableCollection<StatusMessage> statusMessages = new ObservableCollection<StatusMessage>();

        private string storeCreationSuggestionText;

        private StoreSiteSummary storeSiteSummary;

        private string friendlyName;
        private string url;
        private bool isAuthenticated;
        private bool isMandatory;
        private bool isUsingReceiverX1;
        private bool isPublished;
        private bool isXenAppServicesEnabled;
        private string xenAppServicesUrl;
        private RemoteAccessTypeDto remoteAccessType;

        private StoreDetailsTabControlViewModel storeDetails;

        #endregion

        #region Constructor

        /// <summary>
        /// Every collection and list view model is created once here and never reassigned
        /// afterwards, since the Set* methods only clear and refill them.
        /// </summary>
        public StoreOverviewViewModel()
        {
            SummaryContent = new KeyValueListViewModel();
            StoreOverviewContent = new KeyValueListViewModel();
            DeliveryControllers = new ObservableCollection<FarmViewModel>();
            WebReceiverSites = new ObservableCollection<WebReceiverViewModel>();
            RemoteAccessOverviewContent = new KeyValueListViewModel();
            Gateways = new ObservableCollection<GatewayDTO>();
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        #region Public Presentation Properties

        public string StoreCreationSuggestionText
        {
            get { return storeCreationSuggestionText; }
            set
            {
                if (storeCreationSuggestionText != value)
                {
                    storeCreationSuggestionText = value;
                    RaisePropertyChanged("StoreCreationSuggestionText");
                }
            }
        }

        /// <summary>
        /// Assigning this drives the whole view model, and an assignment always rebuilds and raises
        /// a change, even when the same summary is assigned again.
        /// </summary>
        public StoreSiteSummary StoreSiteSummary
        {
            get { return storeSiteSummary; }
            set
            {
                storeSiteSummary = value;

                // A null summary resets every derived property to its empty or false value, so the
                // view shows no stale data from a previous store.
                if (storeSiteSummary == null)
                {
                    FriendlyName = string.Empty;
                    Url = string.Empty;
                    IsAuthenticated = false;
                    IsMandatory = false;
                    IsPublished = false;
                    IsUsingReceiverX1 = false;
                    IsXenAppServicesEnabled = false;
                    XenAppServicesUrl = string.Empty;
                    RemoteAccessType = RemoteAccessTypeDto.None;
                }
                else
                {
                    FriendlyName = storeSiteSummary.IISSiteDetails.FriendlyName;
                    Url = storeSiteSummary.Url;
                    // The flag is inverted: a store that is not anonymous is shown as
                    // authenticated.
                    IsAuthenticated = !storeSiteSummary.IsAnonymous;
                    IsMandatory = storeSiteSummary.IsLockedDown;
                    IsPublished = storeSiteSummary.IsPublished;
                    // Receiver X1 counts as in use whenever the summary names an X1 native
                    // endpoint site; a null or empty name means it is not.
                    IsUsingReceiverX1 = !string.IsNullOrEmpty(storeSiteSummary.X1NativeEndpointSite);
                    IsXenAppServicesEnabled = storeSiteSummary.IsPnaSupportEnabled;
                    // IsXenAppServicesEnabled is read through the property just set above, so this
                    // line must stay after it; when disabled, the URL is not looked up at all.
                    XenAppServicesUrl = IsXenAppServicesEnabled ? LegacySupportUtilities.GetPnaConfigUrlFromStore(storeSiteSummary) : String.Empty;
                    // A summary with no Account is treated as having no remote access.
                    RemoteAccessType = storeSiteSummary.Account != null ? storeSiteSummary.Account.RemoteAccessType : RemoteAccessTypeDto.None;
                }

                // Runs after all scalar properties are set, because the content builders read
                // FriendlyName, Url, IsXenAppServicesEnabled, XenAppServicesUrl, IsPublished,
                // IsAuthenticated and RemoteAccessDescription instead of the summary directly.
                SetStoreDetailsContent();
                // Logs the site's virtual path, or the word "null" when the summary was cleared.
                Logger.TraceInfo("StoreOverviewViewModel: StoreSiteSummary changed {0}", StoreSiteSummary == null ? "null" : StoreSiteSummary.IISSiteDetails.VirtualPath);
                RaisePropertyChanged("StoreSiteSummary");
            }
        }

        public ObservableCollection<StatusMessage> StatusMessages
        {
            get { return statusMessages; }
        }

        public KeyValueListViewModel SummaryContent { get; private set; }

        public StoreDetailsTabControlViewModel StoreDetails
        {
            get { return storeDetails; }

            // Only SetStoreDetailsContent assigns this; because it builds a new instance each
            // time, the reference check passes and a change is raised on every rebuild.
            private set
            {
                if (storeDetails != value)
                {
                    storeDetails = value;
                    RaisePropertyChanged("StoreDetails");
                }
            }
        }

        public KeyValueListViewModel StoreOverviewContent { get; private set; }

        public ObservableCollection<FarmViewModel> DeliveryControllers { get; private set; }

        public ObservableCollection<WebReceiverViewModel> WebReceiverSites { get; private set; }

        public KeyValueListViewModel RemoteAccessOverviewContent { get; private set; }

        public ObservableCollection<GatewayDTO> Gateways { get; private set; }

        /// <summary>
        /// This and the following scalar setters raise PropertyChanged only when the value actually
        /// differs, so resetting to the same value causes no view update.
        /// </summary>
        public string FriendlyName
        {
            get { return friendlyName; }
            private set
            {
                if (friendlyName != value)
                {
                    friendlyName = value;
                    RaisePropertyChanged("FriendlyName");
                }
            }
        }

        public string Url
        {
            get { return url; }
            private set
            {
                if (url != value)
                {
                    url = value;
                    RaisePropertyChanged("Url");
                }
            }
        }

        public bool IsAuthenticated
        {
            get { return isAuthenticated; }
            private set
            {
                if (isAuthenticated != value)
                {
                    isAuthenticated = value;
                    RaisePropertyChanged("IsAuthenticated");
                }
            }
        }

        public bool IsPublished
        {
            get { return isPublished; }
            private set
            {
                if (isPublished != value)
                {
                    isPublished = value;
                    RaisePropertyChanged("IsPublished");
                }
            }
        }

        public bool IsMandatory
        {
            get { return isMandatory; }
            private set
            {
                if (isMandatory != value)
                {
                    isMandatory = value;
                    RaisePropertyChanged("IsMandatory");
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours this setter is public, so outside code can change the flag; that
        /// does not rebuild the overview rows, which only read it during a StoreSiteSummary
        /// assignment.
        /// </summary>
        public bool IsUsingReceiverX1
        {
            get { return isUsingReceiverX1; }
            set
            {
                if (isUsingReceiverX1 != value)
                {
                    isUsingReceiverX1 = value;
                    RaisePropertyChanged("IsUsingReceiverX1");
                }
            }
        }

        public bool IsXenAppServicesEnabled
        {
            get { return isXenAppServicesEnabled; }
            private set
            {
                if (isXenAppServicesEnabled != value)
                {
                    isXenAppServicesEnabled = value;
                    RaisePropertyChanged("IsXenAppServicesEnabled");
                }
            }
        }

        public string XenAppServicesUrl
        {
            get { return xenAppServicesUrl; }
            private set
            {
                if (xenAppServicesUrl != value)
                {
                    xenAppServicesUrl = value;
                    RaisePropertyChanged("XenAppServicesUrl");
                }
            }
        }

        public RemoteAccessTypeDto RemoteAccessType
        {
            get { return remoteAccessType; }
            // RemoteAccessDescription has no setter of its own and is derived from this value, so
            // its change is raised here as well.
            private set
            {
                if (remoteAccessType != value)
                {
                    remoteAccessType = value;
                    RaisePropertyChanged("RemoteAccessDescription");
                    RaisePropertyChanged("RemoteAccessType");
                }
            }
        }

        /// <summary>
        /// Maps StoresOnly to the no-VPN text and FullVPN to the full-VPN text.
        /// </summary>
        public string RemoteAccessDescription
        {
            get
            {
                // Any type not listed below, including None, falls back to the None text.
                switch (RemoteAccessType)
                {
                    case RemoteAccessTypeDto.StoresOnly:
                        return Properties.Resources.StorePropertiesControl_RemoteAccess_NoVPN;
                    case RemoteAccessTypeDto.FullVPN:
                        return Properties.Resources.StorePropertiesControl_RemoteAccess_FullVPN;
                    default:
                        return Properties.Resources.StorePropertiesControl_RemoteAccess_None;
                }
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Marked not localizable because the argument is a property name matched by bindings, not
        /// display text; the null check skips raising when nothing has subscribed.
        /// </summary>
        private void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Runs each content builder in turn; the remote access builder runs even when the summary
        /// is null.
        /// </summary>
        private void SetStoreDetailsContent()
        {
            SetStatusMessageContent();
            SetOverviewContent();
            SetDeliveryControllersContent();
            SetWebReceiverSitesContent();
            SetRemoteAccessContent();

            // With no summary there is no details tab model, and the view gets a null
            // StoreDetails.
            if (StoreSiteSummary == null)
            {
                StoreDetails = null;
                return;
            }

            // Carries the selected tab across the rebuild, so switching stores keeps the user on
            // the same tab; the first build, with no prior model, starts at tab 0.
            var previousSelectedDetailsTabIndex = StoreDetails == null ? 0 : StoreDetails.SelectedDetailsTabIndex;
            // The new details model receives this view model, so it can read the content built
            // above.
            StoreDetails = new StoreDetailsTabControlViewModel(FriendlyName, this)
            {
                SelectedDetailsTabIndex = previousSelectedDetailsTabIndex
            };
        }

        /// <summary>
        /// Always clears first, so a null summary leaves an empty message list rather than the
        /// previous store's messages.
        /// </summary>
        private void SetStatusMessageContent()
        {
            statusMessages.Clear();

            if (StoreSiteSummary == null)
            {
                return;
            }

            //we want to set items that are OK status last.
            var statusList = StoreSiteSummary.StatusMessages.ToList();
            // Sorting a copied list leaves the summary's own collection untouched; List.Sort is
            // not stable, so messages of equal type may change relative order.
            statusList.Sort(StatusMessage.CompareByType);

            foreach (var status in statusList)
            {
                statusMessages.Add(status);
            }
        }

        private void SetOverviewContent()
        {
            // Built from the Url property, which is empty when no summary is set.
            var urlItem = new KeyValueListItem(Properties.Resources.StorePropertiesControl_URL, Url, true);

            // The XenApp Services URL is shown only when the feature is enabled and a URL was
            // actually resolved; otherwise the row shows the not-enabled text with false as its
            // third argument.
            var isXenAppServicesAvailable = IsXenAppServicesEnabled && !string.IsNullOrEmpty(XenAppServicesUrl);
            var xenAppServicesValue = isXenAppServicesAvailable ? XenAppServicesUrl : Properties.Resources.StorePropertiesControl_XenAppServicesNotEnabled;
            var xenAppServicesItem = new KeyValueListItem(Properties.Resources.StorePropertiesControl_XenAppServicesURL, xenAppServicesValue, isXenAppServicesAvailable);

            var x1ModeText = IsUsingReceiverX1 ? Properties.Resources.StoreExperienceForNative_ReceiverForWeb : Properties.Resources.StoreExperienceForNative_Classic;
            var x1ModeItem = new KeyValueListItem(Properties.Resources.StorePropertiesControl_StoreUsingX1ForNative, x1ModeText, false);

            var remoteAccessItem = new KeyValueListItem(Properties.Resources.StorePropertiesControl_RemoteAccess, RemoteAccessDescription);

            var published = IsPublished ? new KeyValueListItem(Properties.Resources.SummaryItem_Advertised, Properties.Resources.SummaryItem_AdvertisedYes, false) :
                                          new KeyValueListItem(Properties.Resources.SummaryItem_Advertised, Properties.Resources.SummaryItem_AdvertisedNo, false);

            // Fixed row order for the general rows: URL, XenApp Services, remote access,
            // advertised, native experience; authentication rows are appended after them.
            var storeContent = new List<KeyValueListItem>
            {
                urlItem,
                xenAppServicesItem,
                remoteAccessItem,
                published,
                x1ModeItem
            };

            // Authentication rows are added only for a non-anonymous store that has an
            // authentication summary.
            if (IsAuthenticated && StoreSiteSummary != null && StoreSiteSummary.AuthSummary != null)
            {
                var storesUsingAuthStore = StoresController.GetStoresUsingAuthService(StoreSiteSummary.AuthSummary);

                string authenticationServiceSummary;

                // A count of exactly one yields the this-store-only text; any other count goes to
                // the shared text, built from a names string that is also given the current store.
                if (storesUsingAuthStore.Count == 1)
                {
                    authenticationServiceSummary = Properties.Resources.StoreOverview_AuthenticationService_ThisStoreOnly;
                }
                else
                {
                    var storesUsingAuthStoreDisplayText = StoresController.GetSharedAuthStoreNamesString(storesUsingAuthStore, StoreSiteSummary);
                    authenticationServiceSummary = string.Format(Properties.Resources.StoreOverview_AuthenticationService_Shared, storesUsingAuthStoreDisplayText);
                }

                var authStoreNameItem = new KeyValueListItem(Properties.Resources.StoreOverview_AuthenticationService, authenticationServiceSummary);

                // Only protocols that are both enabled and marked for display are listed; for
                // example, names "A" and "B" join to "A,\r\nB", one per line.
                var authenticationMethods = from p in StoreSiteSummary.AuthSummary.Protocols where p.Enabled && p.Display select p.DisplayName;
                var authenticationMethodsValue = string.Join(",\r\n", authenticationMethods.ToArray());
                var authenticationMethodsItem = new KeyValueListItem(Properties.Resources.StoreOverview_AuthenticationMethods, authenticationMethodsValue);

                // The key of this row is taken from the authentication summary's ServiceUrlName
                // rather than a resource string.
                var authUrlItem = new KeyValueListItem(
                    StoreSiteSummary.AuthSummary.ServiceUrlName,
                    StoreSiteSummary.AuthSummary.ServiceUrl,
                    true);

                storeContent.AddRange(new List<KeyValueListItem> { authStoreNameItem, authenticationMethodsItem, authUrlItem });
            }

            // Cleared before refilling so rows from the previous store never accumulate.
            StoreOverviewContent.Clear();
            if (storeContent.Count > 0)
            {
                StoreOverviewContent.ValueFontWeight = FontWeights.SemiBold;
                foreach (var item in storeContent)
                {
                    StoreOverviewContent.AddItem(item);
                }
            }
        }

        /// <summary>
        /// Wraps each farm of the summary's default farm set in its own FarmViewModel, in the farm
        /// set's order.
        /// </summary>
        private void SetDeliveryControllersContent()
        {
            DeliveryControllers.Clear();

            if (StoreSiteSummary == null)
            {
                return;
            }

            var farmSet = StoreSiteSummary.GetDefaultFarmSet();

            foreach (var farm in farmSet.Farms)
            {
                DeliveryControllers.Add(new FarmViewModel(farm));
            }
        }

        /// <summary>
        /// Wraps each web receiver summary in a WebReceiverViewModel, in the summary's order; a
        /// null summary leaves the list empty.
        /// </summary>
        private void SetWebReceiverSitesContent()
        {
            WebReceiverSites.Clear();

            if (StoreSiteSummary == null)
            {
                return;
            }

            var siteSummaries = StoreSiteSummary.WebReceiverSummaries;

            foreach (var siteSummary in siteSummaries)
            {
                WebReceiverSites.Add(new WebReceiverViewModel(siteSummary));
            }
        }

        private void SetRemoteAccessContent()
        {
            var remoteAccessItem = new KeyValueListItem(Properties.Resources.StorePropertiesControl_RemoteAccess, RemoteAccessDescription);

            // Reads the first internal beacon from BeaconsController, not from the store summary.
            var internalBeacon = BeaconsController.BeaconsSummary.InternalBeacons[0];
            // The template depends on whether the beacon address is the host base URL: one format
            // labels it as the service URL, the other as user specified, and both insert the
            // address.
            var internalBeaconText = BeaconsController.BeaconAddressIsHostBaseUrl(internalBeacon)
                ? string.Format(Properties.Resources.RemoteAccessOverview_InternalBeacon_ServiceURL,
                    internalBeacon.Address)
                : string.Format(Properties.Resources.RemoteAccessOverview_InternalBeacon_UserSpecified,
                    internalBeacon.Address);

            var internalBeaconItem = new KeyValueListItem(Properties.Resources.RemoteAccessOverview_InternalBeacon, internalBeaconText);

            string externalBeaconText;
            // Checked first because Aggregate without a seed throws on an empty sequence.
            if (BeaconsController.BeaconsSummary.ExternalBeacons.Count == 0)
            {
                externalBeaconText = Properties.Resources.RemoteAccessOverview_ExternalBeacons_None;
            }
            else
            {
                // Folds addresses pairwise through the list format: for A, B, C the result is
                // format(format(A, B), C); a single address is returned unformatted.
                externalBeaconText = BeaconsController.BeaconsSummary.ExternalBeacons
                    .Select(beacon => beacon.Address)
                    .Aggregate((a, b) => string.Format(Properties.Resources.RemoteAccessOverview_ExternalBeacons_ListFormat, a, b));
            }
            var externalBeaconItem = new KeyValueListItem(Properties.Resources.RemoteAccessOverview_ExternalBeacons, externalBeaconText);

            List<GatewayDTO> storeGateways;
            GatewayDTO defaultGateway;

            // Gateways and the default gateway are resolved together so the list and the default
            // row come from the same lookup.
            GetStoreGateways(out storeGateways, out defaultGateway);

            Gateways.Clear();
            foreach (var gateway in storeGateways)
            {
                Gateways.Add(gateway);
            }

            // The default gateway row exists only when a matching gateway reference is marked as
            // default.
            KeyValueListItem gatewayItem = null;
            if (defaultGateway != null)
            {
                gatewayItem = new KeyValueListItem(Properties.Resources.RemoteAccessOverview_DefaultGateway, defaultGateway.Name);
            }

            // Rows appear in this order: remote access, default gateway if any, internal beacon,
            // external beacons.
            RemoteAccessOverviewContent.Clear();
            RemoteAccessOverviewContent.ValueFontWeight = FontWeights.SemiBold;
            RemoteAccessOverviewContent.AddItem(remoteAccessItem);
            if (gatewayItem != null)
            {
                RemoteAccessOverviewContent.AddItem(gatewayItem);
            }
            RemoteAccessOverviewContent.AddItem(internalBeaconItem);
            RemoteAccessOverviewContent.AddItem(externalBeaconItem);
        }

        /// <summary>
        /// Results come back through out parameters as a list, empty unless something matches, and
        /// a default that stays null unless a matching reference is flagged Default.
        /// </summary>
        private void GetStoreGateways(out List<GatewayDTO> storeGateways, out GatewayDTO defaultGateway)
        {
            storeGateways = new List<GatewayDTO>();
            defaultGateway = null;

            // Each early return leaves the empty list and null default set above, which the caller
            // treats as no gateways.
            if (StoreSiteSummary == null)
            {
                return;
            }

            // Set Gateways
            var gateways = StoresController.GetGateways(false);
            if (CollectionUtils.IsNullOrEmpty(gateways))
            {
                return;
            }

            var serviceRef = StoreSiteSummary.IISSiteDetails.GetServiceRef();
            var serviceDto = StoresController.GetService(serviceRef);
            // A missing service is treated like a service with no gateway references.
            var serviceGateways = (serviceDto != null) ? serviceDto.GatewayRefs : new List<GatewayRefDto>();
            if (CollectionUtils.IsNullOrEmpty(serviceGateways))
            {
                return;
            }

            // The output keeps the order of the full gateway list, not the order of the service's
            // references.
            foreach (GatewayDTO gateway in gateways)
            {
                var gatewayId = gateway.ID;
                // IDs must match exactly, case included; if several references share an ID, only
                // the first decides the Default flag.
                var gatewayRef = serviceGateways.FirstOrDefault(sg => sg.RefId.Equals(gatewayId, StringComparison.Ordinal));
                if (gatewayRef != null)
                {
                    storeGateways.Add(gateway);
                    // If more than one matching reference is marked default, the last matching
                    // gateway in list order becomes the default.
                    if (gatewayRef.Default)
                    {
                        defaultGateway = gateway;
                    }
                }
            }
        }

        #endregion
    }
}
