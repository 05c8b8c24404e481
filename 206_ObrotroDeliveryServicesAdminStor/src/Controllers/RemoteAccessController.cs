/*
 * Drives the store console's provisioning-file export, store publish status and remote-access
 * reset. Before each export dialog opens, the code rebuilds the static StoreGatewaysAssociation
 * list by pairing each store with the service and gateway data from StoresController, and every
 * lookup reads that list. Single-store export shows an expandable dialog. Multi-store export shows
 * a checkbox list whose IsChecked changes are collected in SelectedStores and rechecked to enable
 * or disable OK. Confirmed selections go to ExportFile, which asks for a path and writes the
 * stores' service records as XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Comparers;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.CoreUtilities;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using StoreConsoleResources = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.Controllers
{
    public static class RemoteAccessController
    {
        #region Fields

        /// <summary>
        /// Backing field for RoamingBL, resolved from IoC on the first access and reused for every
        /// later call.
        /// </summary>
        private static IRoamingBL roamingBL;

        private static IRoamingBL RoamingBL
        {
            get { return roamingBL ?? (roamingBL = IoC.Resolve<IRoamingBL>()); }
        }

        /// <summary>
        /// Set only while OpenExportAllProvisioningFile runs and set to null in its finally block,
        /// so the dispatcher helpers return early when no multi-store dialog is open.
        /// </summary>
        private static MMCDialogHost<CheckBoxListMessageBox, CheckBoxListMessageBoxViewModel> ExportAllProvisiongFileForm { get; set; }

        /// <summary>
        /// Cleared and refilled by each AssociateStoreAndGateways call, so it holds only the stores
        /// from the latest non-empty call.
        /// </summary>
        private static List<StoreGatewaysAssociation> StoreGatewaysAssociation { get; set; }

        /// <summary>
        /// Names of the currently checked stores in the multi-store dialog, taken from each item's
        /// first display value and kept in the order they were checked.
        /// </summary>
        private static List<string> SelectedStores { get; set; }

        #endregion

        #region Internal Methods

        internal static void OpenExportProvisioningFile(StoreSiteSummary storeSiteSummary, NamespaceSnapInBase snapIn)
        {
            using (var yesNoForm = new MMCDialogHost<ExpandableMessageBox, ExpandableMessageBoxViewModel>())
            {
                yesNoForm.ViewModel.WindowTitle = StoreConsoleResources.StoreConfigRemoteAccessController_ExportProvisioningFile;
                yesNoForm.ViewModel.Description = StoreConsoleResources.StoreConfigRemoteAccessController_ExportProvisioningFile_Description;
                yesNoForm.ViewModel.OkText = StoreConsoleResources.StoreConfigRemoteAccessController_Export;

                // Rebuilds the shared association list for just this store, so the FriendlyName
                // lookup below can find at most this one entry.
                AssociateStoreAndGateways(storeSiteSummary);
                  
                var storeAssociatedGateways = StoreGatewaysAssociation.FirstOrDefault(x => x.Store.StoreSiteSummary.IISSiteDetails.FriendlyName.Equals(storeSiteSummary.IISSiteDetails.FriendlyName));
  
                // A store with no gateways is treated as not set up for remote access, but OK
                // stays enabled so its file can still be exported, with a warning.
                if (storeAssociatedGateways == null || storeAssociatedGateways.AllGateways == null || storeAssociatedGateways.AllGateways.Count <= 0)
                {
                    Logger.TraceInfo("Remote Access is not enabled for the Store '{0}'", storeSiteSummary.IISSiteDetails.FriendlyName);
                    yesNoForm.ViewModel.OkButtonEnabled = true;
                    yesNoForm.ViewModel.Content = new StoreCfgExportProvFileExpandableViewModel(storeSiteSummary, null, null, null, null);
                    yesNoForm.ViewModel.InfoMessageText = StoreConsoleResources.StoreConfigRemoteAccessController_SetupRemoteAccess;
                    yesNoForm.ViewModel.InfoMessageIcon = Icon.Warning;
                }
                else
                {
                    // OK starts disabled and is enabled again only in the two-or-more external
                    // beacons branch.
                    yesNoForm.ViewModel.OkButtonEnabled = false;

                    var internalBeacons = storeAssociatedGateways.InternalBeacons;
                    var externalBeacons = storeAssociatedGateways.ExternalBeacons;
                    var defaultGateway  = storeAssociatedGateways.DefaultGateway;
                    var otherGatewaysList  = storeAssociatedGateways.OtherGateways;
                    var accessLevel = storeAssociatedGateways.AccessLevel;

                    // Needs at least two external beacons. For example, one external beacon falls
                    // to the else branch, where the content carries no gateways or beacons and OK
                    // stays disabled, so no export can run.
                    if (externalBeacons.Count >= 2)
                    {
                        Logger.TraceInfo("External beacons defined");
                        yesNoForm.ViewModel.Content = new StoreCfgExportProvFileExpandableViewModel(storeSiteSummary, defaultGateway, otherGatewaysList, internalBeacons, externalBeacons, accessLevel);
                        yesNoForm.ViewModel.OkButtonEnabled = true;
                    }
                    else
                    {
                        Logger.TraceInfo("External beacons not defined or less than 2");
                        var viewModel = new StoreCfgExportProvFileExpandableViewModel(storeSiteSummary, null, null, null, null, accessLevel);
                        Logger.TraceInfo("Access Text: {0}", viewModel.Access);
                        yesNoForm.ViewModel.Content = viewModel;
                        yesNoForm.ViewModel.InfoMessageText = StoreConsoleResources.StoreConfigRemoteAccessController_SetupRemoteAccessExtBeaconsNotDefined;
                        yesNoForm.ViewModel.InfoMessageIcon = Icon.Information;

                    }
                }

                // The export runs only on OK, and the single store is wrapped in a list because
                // ExportFile handles any number of stores.
                if (DisplayDialog(yesNoForm, snapIn) == DialogResult.OK)
                {
                    ExportFile(new List<StoreSiteSummary> {storeSiteSummary}, snapIn);
                }
            }
        }

         /// <summary>
         /// storesList must not be null, because its Count is read before any check, and an empty
         /// list means the dialog is never shown.
         /// </summary>
         internal static void OpenExportAllProvisioningFile(NamespaceSnapInBase snapIn, List<StoreSiteSummary> storesList)
         {
             // A fresh form and selection list are made on every call, and the finally block tears
             // both down so no handler or selection carries over to the next dialog.
             ExportAllProvisiongFileForm = new MMCDialogHost<CheckBoxListMessageBox, CheckBoxListMessageBoxViewModel>();
             SelectedStores = new List<string>();
            try
            {
                Logger.TraceInfo("OpenExportAllProvisioningFile called with {0} stores", storesList.Count);
                ExportAllProvisiongFileForm.ViewModel.WindowTitle = StoreConsoleResources.Export_MultiStore_ProvisioningFile_WindowTitle;
                ExportAllProvisiongFileForm.ViewModel.Description = StoreConsoleResources.StoreConfigRemoteAccessController_SelectMultipleStores;
                ExportAllProvisiongFileForm.ViewModel.OkText = StoreConsoleResources.StoreConfigRemoteAccessController_Export;
                ExportAllProvisiongFileForm.ViewModel.OkButtonEnabled = false;

                AssociateStoreAndGateways(storesList);

                var items = new List<object>();

                if (storesList.Count > 0)
                {
                    // Stores are sorted with a natural comparer, for example "Store2" before
                    // "Store10", and this order fixes the item indexes read back after OK.
                    StoreGatewaysAssociation.Select(assoc => assoc.Store)
                        .OrderBy(elem => elem.Name, new NaturalStringComparer())
                        .ForEach(items.Add);

                    Logger.TraceInfo("{0} stores to export", items.Count);
                    ExportAllProvisiongFileForm.ViewModel.Items = items;

                    // Handlers are attached after Items is set, since DisplayItems is read from
                    // the view model only once Items holds the stores.
                    foreach (var item in ExportAllProvisiongFileForm.ViewModel.DisplayItems)
                    {
                        item.PropertyChanged += OnDisplayItemPropertyChanged;
                    }

                    if (DisplayDialog(ExportAllProvisiongFileForm, snapIn) == DialogResult.OK)
                    {
                        var storeNames = new List<StoreSiteSummary>();

                        var selectedItems = ExportAllProvisiongFileForm.ViewModel.DisplayItems;
                        // Relies on DisplayItems[i] matching Items[i] in order, so each checked
                        // row maps back to its StoreDisplayDTO by position.
                        for (var itemIndex = 0; itemIndex < selectedItems.Count; itemIndex++)
                        {
                            if (selectedItems[itemIndex].IsChecked)
                            {
                                Logger.TraceInfo("Store selected index :" + itemIndex);
                                var store = (StoreDisplayDTO)ExportAllProvisiongFileForm.ViewModel.Items[itemIndex];
                                storeNames.Add(store.StoreSiteSummary);
                            }
                        }

                        ExportFile(storeNames, snapIn);
                    }
                }
            }
            finally
            {
                // Runs on OK, on cancel and on exceptions, unsubscribing the static handler so
                // later property changes no longer reach this controller.
                foreach (var item in ExportAllProvisiongFileForm.ViewModel.DisplayItems)
                {
                    item.PropertyChanged -= OnDisplayItemPropertyChanged;
                }
                SelectedStores.Clear();
                SelectedStores = null;
                ExportAllProvisiongFileForm = null;
            }
        }

        /// <summary>
        /// Returns false for a null summary, true when no account can be obtained, and otherwise
        /// the account's Published flag.
        /// </summary>
        internal static bool IsAccountPublished(StoreSiteSummary siteSummary)
        {
            if (siteSummary == null )
            {
                Logger.TraceInfo("IsAccountPublished: SiteSummary was null");
                return false;
            }

            var accountDetails = GetAccountInformation(siteSummary);

            if (accountDetails == null)
            {
                Logger.TraceInfo("unable to obtain account information for store {0}", siteSummary.IISSiteDetails.FriendlyName);
                // A missing account is reported as published.
                return true;
            }

            Logger.TraceInfo("Account Details: [Name: {0}] [Description: {1}] [Published: {2}]",
                accountDetails.Name,
                accountDetails.Description,
                accountDetails.Published);

            return accountDetails.Published;
        }

        /// <summary>
        /// Replaces the shared association list as a side effect, then returns an empty string for
        /// null input, the internal-access text when no association matches, and otherwise the
        /// association's AccessLevel.
        /// </summary>
        internal static string GetAccessLevel(StoreSiteSummary siteSummary)
        {
            if (siteSummary == null)
            {
                Logger.TraceInfo("GetAccesslevel: SiteSummary was null");
                return string.Empty;
            }

            AssociateStoreAndGateways(siteSummary);

            var storeAssociatedGateways = StoreGatewaysAssociation.FirstOrDefault(x => x.Store.StoreSiteSummary.IISSiteDetails.FriendlyName.Equals(siteSummary.IISSiteDetails.FriendlyName));

            if (storeAssociatedGateways == null)
            {
                return StoreConsoleResources.StoreDisplayDTO_StoreAccessInternal;
            }

            return storeAssociatedGateways.AccessLevel;
        }

        /// <summary>
        /// The confirmation text is picked from the account's current Published value, not from
        /// status. A published store gets the hide warning with a description, and an unpublished
        /// one gets the advertise message.
        /// </summary>
        internal static void SetPublishStatus(StoreSiteSummary siteSummary, bool status)
        {
            string heading,title;

            var account = GetAccountInformation(siteSummary);

            var messageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            CustomMessageBoxResult result;

            if (account.Published)
            {
                title = StoreConsoleResources.HideStoreViewModel_Title;
                heading = String.Format(StoreConsoleResources.HideStoreViewModel_Warning_Message,
                    siteSummary.IISSiteDetails.FriendlyName);
                var description = StoreConsoleResources.HideStoreViewModel_Warning_Description;

                result = messageBoxProvider.Show(heading, description, title, CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Warning);
            }
            else
            {
                title = StoreConsoleResources.AdvertiseStoreViewModel_Title;
                heading = String.Format(StoreConsoleResources.AdvertiseStoreViewModel_Message,
                    siteSummary.IISSiteDetails.FriendlyName);
                result = messageBoxProvider.Show(heading, title, CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Warning);
            }

            // Cancelling leaves the account unchanged and publishes no event.
            if (result != CustomMessageBoxResult.OK) return;
            Logger.TraceInfo("Changing Published Status of Store {0} to {1} from {2}", siteSummary.IISSiteDetails.FriendlyName, status, account.Published);
            account.Published = status;
            RoamingBL.UpdateAccount(account); 

            // StoreConfigurationChangedEvent is raised only after the account update, carrying the
            // site summary so that subscribers can react to the changed store.
            var eventBus = IoC.Resolve<IEventAggregator>();
            eventBus.GetEvent<StoreConfigurationChangedEvent>().Publish(siteSummary);
        }

        /// <summary>
        /// For each store, the gateways are replaced with an empty list and the remote access type
        /// is set to None, in that order.
        /// </summary>
        internal static void DisableRemoteAccessForStores(List<StoreSiteSummary> stores)
        {
            Logger.TraceInfo("StoreConfigRemoteAccessController.DisableRemoteAccessForStores");
            foreach (var store in stores)
            {
                var serviceRef = store.IISSiteDetails.GetServiceRef();
                RoamingBL.SetServiceGateways(serviceRef, new List<GatewayDTO>());
                RoamingBL.SetAccountRemoteAccessType(serviceRef, RemoteAccessTypeDto.None);
            }
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Builds the service reference from the site's IIS details and fetches the matching
        /// account through StoresController.
        /// </summary>
        private static AccountDto GetAccountInformation(StoreSiteSummary siteSummary)
        {
            var serviceRef = siteSummary.IISSiteDetails.GetServiceRef();
            Logger.TraceInfo("ServiceRef for Store {0} is {1}", siteSummary.IISSiteDetails.FriendlyName, serviceRef);
            return StoresController.GetAccountFromService(serviceRef);

        }

        /// <summary>
        /// The dialog suggests "ReceiverConfig" and preselects the first filter. Cancelling returns
        /// before any service records are read.
        /// </summary>
        private static void ExportFile(IEnumerable<StoreSiteSummary> storeSiteSummary, NamespaceSnapInBase snapIn)
        {
            var dialog = new SaveFileDialog
            {
                FileName = "ReceiverConfig",
                Filter = StoreConsoleResources.StoreConfigRemoteAccessController_ExportFileFilter,
                FilterIndex = 1
            };

            // When a snap-in is given, the save dialog is shown through the MMC console; otherwise
            // it is shown on its own.
            var result = snapIn != null ? snapIn.Console.ShowDialog(dialog) : dialog.ShowDialog();
            if (result != DialogResult.OK)
            {
                return;
            }

            using (var stream = dialog.OpenFile())
            {
                // The service references of all given stores go into one Services record, which is
                // written as XML to the chosen stream and closed by the using block.
                Services serviceRecord = StoresController.ExportServiceRecords(storeSiteSummary.Select(elem => elem.IISSiteDetails.GetServiceRef()).ToList());
                XmlFormatter<Services>.Format(serviceRecord, stream, null);
            }
        }

        /// <summary>
        /// Same console-or-standalone choice as in ExportFile, applied to the console's own dialog
        /// hosts, with the result logged.
        /// </summary>
        private static DialogResult DisplayDialog(MMCDialogFormBase dialog, NamespaceSnapInBase snapIn)
        {
            Logger.TraceInfo("DisplayDialog Called");
            var result = (snapIn != null) ? snapIn.Console.ShowDialog(dialog) : dialog.ShowDialog();
            Logger.TraceInfo("DisplayDialog Result: {0}", result);
            return result;
        }

        /// <summary>
        /// Reacts only to IsChecked changes from checkbox items and keeps SelectedStores in step. A
        /// check appends the name, and an uncheck removes the first matching entry if one is
        /// present.
        /// </summary>
        private static void OnDisplayItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Logger.TraceInfo("OnDisplayItemPropertyChanged called. Property Changed: {0}", e.PropertyName);

            if (!e.PropertyName.Equals("IsChecked", StringComparison.InvariantCultureIgnoreCase))
                return;

            var item = sender as CheckBoxListItemViewModel;
            if (item == null)
                return;

            Logger.TraceInfo("Sender Details: {0} ", item.ToString());
            // This value is later matched against Store.Name in IsStoreExportAllowed(string), so
            // the first display column must hold the store name.
            var storeName = item.DisplayPropertyValues[0];
            if (item.IsChecked)
            {
                SelectedStores.Add(storeName);
            }
            else
            {
                var indexOf = SelectedStores.IndexOf(storeName);
                Logger.TraceInfo("Removing '{0}' from the list, found at index '{1}'", storeName, indexOf);
                if (indexOf >= 0)
                {
                    SelectedStores.RemoveAt(indexOf);
                }
            }

            // With any store selected, the OK state and info message follow the rules for all
            // selected stores; with none selected, only the info message is cleared.
            if (SelectedStores.Count > 0)
            {
                SetExportDialog(IsStoreExportAllowed());
            }
            else
            {
                ClearExportDialogInfoMessage();
            }
        }

        /// <summary>
        /// Updates go through the view model's dispatcher when it has one, and are applied directly
        /// when it does not.
        /// </summary>
        private static void SetExportDialog(bool isOkToExport )
        {
            Logger.TraceInfo("SetExportDialog");

            if (ExportAllProvisiongFileForm == null)
                return;

            if (ExportAllProvisiongFileForm.ViewModel.Dispatcher == null)
            {
                OnSetExportDialog(isOkToExport);
                return;
            }

            System.Action updateControlAction = () => OnSetExportDialog(isOkToExport);
            ExportAllProvisiongFileForm.ViewModel.Dispatcher.Invoke(updateControlAction);
        }

        /// <summary>
        /// A blocked export shows the external-beacons message and disables OK; an allowed one
        /// clears the message and enables OK.
        /// </summary>
        private static void OnSetExportDialog(bool isOkToExport)
        {
            Logger.TraceInfo("OnSetExportDialog [IsOkToExport: {0}]", isOkToExport);
            var infoMessage = !isOkToExport ? StoreConsoleResources.StoreConfigRemoteAccessController_SetupRemoteAccessExtBeaconsNotDefined : string.Empty;
            ExportAllProvisiongFileForm.ViewModel.InfoMessageText = infoMessage;
            ExportAllProvisiongFileForm.ViewModel.OkButtonEnabled = isOkToExport;
        }

        private static void ClearExportDialogInfoMessage()
        {
            Logger.TraceInfo("ClearExportDialogInfoMessage");
            if (ExportAllProvisiongFileForm == null )
                return;

            if(ExportAllProvisiongFileForm.ViewModel.Dispatcher == null)
            {
                OnClearExportDialogInfoMessage();
                return;
            }
            System.Action updateControlAction = OnClearExportDialogInfoMessage;
            ExportAllProvisiongFileForm.ViewModel.Dispatcher.Invoke(updateControlAction);
        }

        private static void OnClearExportDialogInfoMessage()
        {
            ExportAllProvisiongFileForm.ViewModel.InfoMessageText = string.Empty;
        }

        /// <summary>
        /// A null or empty list returns before the shared list is touched, leaving the previous
        /// associations in place.
        /// </summary>
        private static void AssociateStoreAndGateways(List<StoreSiteSummary> storesList)
        {
            Logger.TraceInfo("AssociateStoreAndGateways called");
            if (CollectionUtils.IsNullOrEmpty(storesList))
            {
                Logger.TraceInfo("No Stores found.");
                return;
            }

            Logger.TraceInfo("AssociateStoreAndGateways called with {0} stores", storesList.Count);

            if (StoreGatewaysAssociation == null)
                StoreGatewaysAssociation = new List<StoreGatewaysAssociation>();
            else
                StoreGatewaysAssociation.Clear();

            // Services and gateways are fetched once per call and shared by every store's
            // association.
            var services = StoresController.GetServices();
            var gateways = StoresController.GetSimpleGateways(false);

            // Each store is wrapped in a StoreDisplayDTO along with its gateway key count, and an
            // association is built for it.
            storesList.Select(store => new StoreDisplayDTO(store, store.GatewayKeys.Count)).ToList()
                .ForEach(
                    storeName =>
                    {
                        Logger.TraceInfo("Finding Gateways and beacons association for store '{0}'", storeName.Name);
                        var association = new StoreGatewaysAssociation(storeName, services, gateways);
                        StoreGatewaysAssociation.Add(association);
                    });
        }

        /// <summary>
        /// Single-store form: a null store is ignored, and anything else goes through the list
        /// overload.
        /// </summary>
        private static void AssociateStoreAndGateways(StoreSiteSummary store)
        {
            Logger.TraceInfo("AssociateStoreAndGateways called");
            if (store == null)
            {
                Logger.TraceInfo("No Store found.");
                return;
            }

            AssociateStoreAndGateways(new List<StoreSiteSummary> { store });
        }

        /// <summary>
        /// Every selected store must pass the check. The handler calls this only when at least one
        /// store is selected.
        /// </summary>
        private static bool IsStoreExportAllowed()
        {
            Logger.TraceInfo("IsStoreExportAllowed called");
            var selectedStoresAllowed = SelectedStores.All(IsStoreExportAllowed);
            Logger.TraceInfo("Selected stores can export provisioning file? {0}", selectedStoresAllowed);
            return selectedStoresAllowed;
        }

        /// <summary>
        /// Rules: a name not in the association list fails, a store with no gateways passes, and a
        /// store with gateways needs at least two external beacons. For example, three gateways and
        /// one external beacon fails, which disables OK.
        /// </summary>
        private static bool IsStoreExportAllowed(string storeName)
        {
            var storeAssociatedGateways = StoreGatewaysAssociation.FirstOrDefault(item => item.Store.Name.Equals(storeName));

            if (storeAssociatedGateways == null)
            {
                Logger.TraceInfo("'{0}' not found in the association list.", storeName);
                return false;
            }

            if (storeAssociatedGateways.AllGateways.Count == 0)
            {
                Logger.TraceInfo("'{0}' no gateways found in the association list.", storeName);
                return true;
            }

            if (storeAssociatedGateways.ExternalBeacons.Count < 2 )
            {
                Logger.TraceInfo("'{0}' has associated gateways but has '{1}' external beacons.", storeName, storeAssociatedGateways.ExternalBeacons.Count);
                return false;
            }

            return true;
        }

        #endregion


    }
}
