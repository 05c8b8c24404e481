/*
 * Holds the remote access settings of one store: the remote access type, the gateways the store's
 * service uses, and which of those gateways is the default. The constructor builds the type
 * options from RemoteAccessTypeDto, loads gateways from StoresController and wraps a
 * GatewaysViewModel, whose "Gateways" change triggers a rebuild of the gateway list. SetStore must
 * run before SetRemoteAccessTypeFromStoreAccount, SelectStoreGateways or the update methods,
 * because they all read StoreSiteSummary. Check changes go through OnItemCheckedChanged and
 * UpdateSelectedGatewayList, which re-sort the selection, re-pick the default and raise
 * SelectedGatewaysListChanged. Saving goes through UpdateStoreGateways, UpdateStoreAccount and
 * RaiseGatewaysAssociationChangedEvent, which publishes the gateways used by every store sharing
 * the same auth service.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces.Helpers;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Comparers;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.CoreUtilities;
using Microsoft.Practices.Composite.Events;

#endregion

namespace Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord
{
    public class RemoteAccessViewModel : Obrotro.DeliveryServices.Admin.Presentation.Controls.ControlViewModelBase
    {        
        /// <summary>
        /// Either null or the gateway whose Default flag is set; the setter keeps the Default flags
        /// of SelectedGatewaysList in line with it.
        /// </summary>
        private GatewayConfigData defaultGateway;

        /// <summary>
        /// Backing field, so the setter can raise a change notification only when the value really
        /// changes.
        /// </summary>
        private bool shouldDisplayWarning;

        /// <summary>
        /// The effective type, which may be the None option when remote access is off.
        /// </summary>
        private RemoteAccessTypeOption selectedRemoteAccessType;
        /// <summary>
        /// The non-None type shown to the user; it is kept while remote access is off, so switching
        /// remote access back on restores it.
        /// </summary>
        private RemoteAccessTypeOption selectedDisplayedRemoteAccessType;

        /// <summary>
        /// One option for every RemoteAccessTypeDto value, None included; the None entry is what
        /// IsRemoteAccessEnabled switches to.
        /// </summary>
        private readonly List<RemoteAccessTypeOption> allRemoteAccessTypeOptions;
        /// <summary>
        /// Supplies the add-gateway command and reports changes to its Gateways property, which
        /// this class handles.
        /// </summary>
        private readonly GatewaysViewModel gatewaysViewModel;

        public RemoteAccessViewModel()
        {
            Logger.TraceInfo("RemoteAccessViewModel called");

            GatewaysList = new ObservableCollection<GatewayConfigData>();
            SelectedGatewaysList = new ObservableCollection<GatewayConfigData>();
            RoamingBL = IoC.Resolve<IRoamingBL>();

            allRemoteAccessTypeOptions = Enum.GetValues(typeof(RemoteAccessTypeDto))
                                           .Cast<RemoteAccessTypeDto>()
                                           .Select(t => new RemoteAccessTypeOption(t))
                                           .ToList();

            // RemoteAccessTypeOptions leaves out None, so index 0 is the first non-None value.
            // Going through the setter also sets SelectedRemoteAccessType, which the
            // IsRemoteAccessEnabled getter reads. SelectedGatewaysList must already exist at this
            // point, because validation reads it.
            SelectedDisplayedRemoteAccessType = RemoteAccessTypeOptions[0];
            // Sets the effective type to None while the displayed choice stays on the first
            // option, so a new store starts with remote access off.
            IsRemoteAccessEnabled = false;

            // Fills GatewaysList and Gateways, which the next lines pass to gatewaysViewModel.
            SetGateways(StoresController.GetGateways(false));

            gatewaysViewModel = new GatewaysViewModel();
            gatewaysViewModel.SetGateways(Gateways, true);
            // The handler is attached after the initial SetGateways call, so any notification
            // raised during that call is not handled here.
            gatewaysViewModel.PropertyChanged += GatewaysViewModelOnPropertyChanged;
        }

        private bool IsAGPassThroughEnabled { get; set; }

        public List<RemoteAccessTypeOption> RemoteAccessTypeOptions
        {
            get
            {
                // Builds a new filtered list on every read; None is never offered, because "off"
                // is expressed through IsRemoteAccessEnabled.
                return allRemoteAccessTypeOptions.Where(t => t.RemoteAccessType != RemoteAccessTypeDto.None).ToList();
            }
        }

        public RemoteAccessTypeOption SelectedRemoteAccessType
        {
            get
            {
                return selectedRemoteAccessType;
            }
            set
            {
                selectedRemoteAccessType = value;
                // Validity depends on the type: None is always valid, and any other type needs
                // selected gateways and a default.
                ValidateInternal();

                Logger.TraceInfo("[RemoteAccessViewModel::SelectedRemoteAccessType] Set to {0}", selectedRemoteAccessType.RemoteAccessType);

                // Check if the Warning control can be visible or not.
                CheckForSecurityWarning();
                // IsRemoteAccessEnabled is derived from this value, so its notification is raised
                // here along with this property's own.
                OnPropertyChanged("IsRemoteAccessEnabled");
                OnPropertyChanged("SelectedRemoteAccessType");
            }
        }

        public RemoteAccessTypeOption SelectedDisplayedRemoteAccessType
        {
            get
            {
                return selectedDisplayedRemoteAccessType;
            }
            set
            {
                selectedDisplayedRemoteAccessType = value;
                // Choosing from the displayed list also changes the effective type, so picking a
                // type turns remote access on.
                SelectedRemoteAccessType = selectedDisplayedRemoteAccessType;

                OnPropertyChanged("SelectedDisplayedRemoteAccessType");
            }
        }

        public bool IsRemoteAccessEnabled
        {
            get
            {
                return SelectedRemoteAccessType.RemoteAccessType != RemoteAccessTypeDto.None;
            }
            set
            {
                // True restores the remembered displayed type; false selects the None option and
                // leaves the displayed choice untouched.
                SelectedRemoteAccessType = value
                                               ? SelectedDisplayedRemoteAccessType
                                               : allRemoteAccessTypeOptions.First(t => t.RemoteAccessType == RemoteAccessTypeDto.None);
            }
        }

        public ObservableCollection<GatewayConfigData> GatewaysList { get; private set; }

        public ObservableCollection<GatewayConfigData> SelectedGatewaysList { get; private set; }

        public IRoamingBL RoamingBL { get; private set; }

        public StoreSiteSummary StoreSiteSummary { get; private set; }

        /// <summary>
        /// Indicates if the Warning control be visible or not.
        /// How it works:
        /// 1. Below conditions must be true to visible the warning control:
        ///     a. the remote access is ON.
        ///     b. the AG is not in passthrough mode.
        /// 2. How to determin the AG is in passthrough mode: 
        ///     a. Base on on the AGPassThrough.IsDeployedAndEnabled result.
        /// </summary>
        public bool ShouldDisplayWarning
        {
            get
            {
                return shouldDisplayWarning;
            }
            set
            {
                if (shouldDisplayWarning != value)
                {
                    shouldDisplayWarning = value;
                    OnPropertyChanged("ShouldDisplayWarning");
                    Logger.TraceInfo("RemoteAccessViewModel.ShouldDisplayWarning set to {0}", shouldDisplayWarning);
                }
            }
        }

        public GatewayConfigData DefaultGateway
        {
            get
            {
                return defaultGateway;
            }
            set
            {
                defaultGateway = value;

                // Marks Default only on the selected gateway with a matching ID and clears it on
                // the others. A null value, or an empty selection, leaves the existing flags as
                // they are.
                if (SelectedGatewaysList.Count > 0 && defaultGateway != null)
                {
                    foreach (GatewayConfigData gatewayData in SelectedGatewaysList)
                    {
                        gatewayData.Default = gatewayData.ID.Equals(defaultGateway.ID);
                    }
                }
                OnPropertyChanged("DefaultGateway");
                // Validation runs after the change notification, because validity requires a
                // non-null default.
                ValidateInternal();
            }
        }

        public ICommand AddGateway
        {
            get
            {
                // The command comes from the wrapped GatewaysViewModel; gateways it adds come back
                // through GatewaysViewModelOnPropertyChanged.
                return gatewaysViewModel.AddGatewayCommand;
            }
        }

        public IList<ExtendedGatewayDTO> Gateways { get; private set; }

        internal void OnItemCheckedChanged(GatewayConfigData changedItem)
        {
            if (changedItem == null)
            {
                return;
            }

            UpdateSelectedGatewayList(changedItem);
        }
        
        internal void UpdateStoreGateways()
        {
            // When remote access is off, an empty list is saved, so the service ends up with no
            // gateways.
            var selectedGateways = IsRemoteAccessEnabled ? SelectedGatewaysList.Cast<GatewayDTO>().ToList() : new List<GatewayDTO>();

            Logger.TraceInfo("[RemoteAccessViewModel::UpdateStoreGateways] Set gateways {0}", String.Join(", ", selectedGateways.Select(g => g.Name).ToArray()));

            RoamingBL.SetServiceGateways(StoreSiteSummary.IISSiteDetails.GetServiceRef(), selectedGateways);

            // Update the Store Summary with gateway information so that we can determine the Auth gateways
            // for other services using the same auth service whe remote access needs to be updated for the same.
            StoreSiteSummary.GatewayKeys.Clear();
            // GatewayKeys is replaced with the saved IDs. The static
            // RaiseGatewaysAssociationChangedEvent reads these keys on the other stores that share
            // the auth service.
            StoreSiteSummary.GatewayKeys.AddRange(selectedGateways.Select(g => g.ID));
        }

        internal void UpdateStoreAccount()
        {
            Logger.TraceInfo("[RemoteAccessViewModel::UpdateStoreAccount] Set account remote access type {0}", SelectedRemoteAccessType.RemoteAccessType);

            if (StoreSiteSummary.Account != null)
            {
                Logger.TraceInfo("[RemoteAccessViewModel::UpdateStoreAccount] Update account");
                // Only runs when the store has an account; otherwise the type is only logged.
                StoreSiteSummary.Account.RemoteAccessType = SelectedRemoteAccessType.RemoteAccessType;

                // Replaces the controller's cached summary whose virtual path matches this store
                // with the current summary object.
                int index = StoresController.AllStoreSummaries.FindIndex(x => x.IISSiteDetails.VirtualPath.Equals(this.StoreSiteSummary.IISSiteDetails.VirtualPath));
                StoresController.AllStoreSummaries[index] = this.StoreSiteSummary;
            }
        }
              
        internal void SetStore(StoreSiteSummary store)
        {
            StoreSiteSummary = store;
            // Passthrough is checked on the auth service's site rather than the store's own site.
            IsAGPassThroughEnabled = AGPassthrough.IsDeployedAndEnabled(StoreSiteSummary.AuthSummary.IISSiteDetails);
            // The warning depends on passthrough, so it is recomputed as soon as passthrough is
            // known.
            CheckForSecurityWarning();
            Logger.TraceInfo("IsAGPassThroughEnabled is set to {0}", IsAGPassThroughEnabled);
        }

        internal void SetRemoteAccessTypeFromStoreAccount()
        {
            string storeServiceRef = StoreSiteSummary.IISSiteDetails.GetServiceRef();

            var account = StoresController.GetAccountFromService(storeServiceRef);

            if (account != null)
            {
                Logger.TraceInfo("Found Account {0} with Remote Access Type {1}", account.Name, account.RemoteAccessType.ToString());

                // Picks the option matching the account's stored type; None is a valid result
                // here.
                SelectedRemoteAccessType = allRemoteAccessTypeOptions.First(t => t.RemoteAccessType == account.RemoteAccessType);

                // A None type leaves the displayed choice as it was, so switching remote access on
                // later still offers a real type.
                if (SelectedRemoteAccessType.RemoteAccessType != RemoteAccessTypeDto.None)
                {
                    SelectedDisplayedRemoteAccessType = SelectedRemoteAccessType;
                }
            }
        }

        internal void SelectStoreGateways()
        {
            Logger.TraceInfo("SelectStoreGateways called");

            SelectedGatewaysList.Clear();
            // Resetting to null goes through the setter, which leaves the Default flags alone and
            // revalidates.
            DefaultGateway = null;

            string storeServiceRef = StoreSiteSummary.IISSiteDetails.GetServiceRef();
            var serviceObject = StoresController.GetService(storeServiceRef);
            // A missing service yields an empty list, so the null check below only fires when a
            // service exists and its GatewayRefs is null.
            List<GatewayRefDto> serviceGatewaysRef =
                serviceObject != null ? serviceObject.GatewayRefs : new List<GatewayRefDto>();

            if (serviceGatewaysRef == null)
            {
                Logger.TraceInfo("No gateways are associated with the store: {0}", StoreSiteSummary.IISSiteDetails.FriendlyName);
                return;
            }

            // With no known gateways, nothing can be matched against the store's references.
            if (GatewaysList.IsNullOrEmpty())
            {
                return;
            }

            Logger.TraceInfo("Associating gateways with store");
            foreach (GatewayConfigData gatewayData in GatewaysList)
            {
                string currentGatewayId = gatewayData.ID;
                foreach (GatewayRefDto gatewayRefDto in serviceGatewaysRef
                    .Where(storesGateway => storesGateway.RefId.Equals(currentGatewayId, StringComparison.Ordinal)))
                {
                    // A gateway is checked when any reference matches its ID exactly (ordinal). If
                    // several references are flagged default, the last match in GatewaysList order
                    // wins.
                    gatewayData.IsChecked = true;
                    if (gatewayRefDto.Default)
                    {
                        DefaultGateway = gatewayData;
                    }
                }
            }
            // Logs the number of references on the service, not the number of gateways that
            // matched.
            Logger.TraceInfo("{0} Gateways associated with stores", serviceGatewaysRef.Count);
        }

        internal void RaiseGatewaysAssociationChangedEvent()
        {
            // When remote access is off, no IDs are sent, so the published set holds only the
            // gateways of the other stores.
            var selectedGatewayIds = IsRemoteAccessEnabled
                                         ? SelectedGatewaysList.Select(selectedGateway => selectedGateway.ID).ToList()
                                         : new List<string>();

            // Uses the full Gateways list as the lookup source for turning IDs into gateway
            // objects.
            RaiseGatewaysAssociationChangedEvent(StoreSiteSummary, selectedGatewayIds, Gateways);
        }

        internal static void RaiseGatewaysAssociationChangedEvent(StoreSiteSummary storeSummary, IList<string> selectedGatewayIds, IEnumerable<ExtendedGatewayDTO> allGateways)
        {
            Logger.TraceInfo("[RemoteAccessViewModel::RaiseGatewaysAssociationChangedEvent] For {0}", storeSummary.IISSiteDetails.VirtualPath);
            Logger.TraceInfo("[RemoteAccessViewModel::RaiseGatewaysAssociationChangedEvent] Selected gateways {0}", String.Join(", ", selectedGatewayIds.ToArray()));

            // The other stores on the same auth service; this store is excluded, because its new
            // selection is passed in separately.
            var storesUsingSameAuthService = StoresController.GetStoresUsingAuthService(storeSummary.AuthSummary)
                                                             .Where(s => !storeSummary.Equals(s))
                                                             .ToList();

            var existingGateways  = storesUsingSameAuthService.SelectMany(s => s.GatewayKeys).Distinct();
            // Union removes duplicates. For example, other stores with {A, B} and a selection of
            // {B, C} give {A, B, C}.
            var authGatewayIds = existingGateways.Union(selectedGatewayIds).ToList();

            Logger.TraceInfo("[RemoteAccessViewModel::RaiseGatewaysAssociationChangedEvent] Combined gateways {0}", String.Join(", ", authGatewayIds.ToArray()));

            // IDs with no matching entry in allGateways are dropped from the event.
            var gatewaysAssociatedToStores = allGateways.Where(g => authGatewayIds.Contains(g.ID)).ToList();

            var args = new GatewaysAssociationChangedEventArgs
            {
                AuthSummary = storeSummary.AuthSummary,
                Gateways = gatewaysAssociatedToStores
            };

            // Published through the composite event aggregator for any subscriber interested in
            // the auth service's gateways.
            IoC.Resolve<IEventAggregator>().GetEvent<GatewaysAssociationChangedEvent>().Publish(args);
        }

        private void UpdateGateways(IEnumerable<ExtendedGatewayDTO> gateways)
        {
            // Invoke runs the rebuild synchronously on the dispatcher's thread, because
            // GatewaysList is bound observable state.
            if (Dispatcher != null)
            {
                Dispatcher.Invoke(
                    new Action(() => UpdateGatewaysImpl(gateways)));
                return;
            }

            UpdateGatewaysImpl(gateways);
        }

        private void UpdateGatewaysImpl(IEnumerable<ExtendedGatewayDTO> gateways)
        {
            Logger.TraceInfo("RemoteAccessViewModel.OnGatewaysChangedImpl");

            // Snapshot of the IDs from before the rebuild, used to find gateways that have just
            // appeared.
            var oldGateways = new List<String>();

            oldGateways.AddRange(
                GatewaysList
                .Select(gw => gw.ID)
                .ToList());

            Logger.TraceInfo("RemoteAccessViewModel.OnGatewaysChangedImpl: {0} gateways", oldGateways.Count);

            // Selected IDs are captured because SetGateways replaces every GatewayConfigData with
            // a new instance, so the check state has to be copied over by ID.
            var selectedGateways = new List<String>();
            selectedGateways.AddRange(
                SelectedGatewaysList
                .Select(gw => gw.ID)
                .ToList());
            Logger.TraceInfo("RemoteAccessViewModel.OnGatewaysChangedImpl: {0} selected", selectedGateways.Count);


            this.SetGateways(gateways.ToList());

            // Select again previously selected gateways.
            foreach (GatewayConfigData gateway in
                from selectedGateway in selectedGateways
                select GatewaysList.FirstOrDefault(gw => gw.ID == selectedGateway)
                into gateway
                where gateway != null
                select gateway)
            {
                // Only the new instances are checked here; SelectedGatewaysList itself is not
                // rebuilt in this loop.
                gateway.IsChecked = true;
            }

            // Select the first gateway that was not in the list before.
            var gatewayToSelect = GatewaysList.FirstOrDefault(gw => !oldGateways.Contains(gw.ID));
            if (gatewayToSelect != null)
            {
                gatewayToSelect.IsChecked = true;
                this.UpdateSelectedGatewayList(gatewayToSelect);
            }
        }

        private void GatewaysViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a change to the wrapped view model's Gateways property triggers a rebuild.
            if (propertyChangedEventArgs.PropertyName == "Gateways")
            {
                UpdateGateways(gatewaysViewModel.Gateways);
            }
        }

        private void SetGateways(IList<ExtendedGatewayDTO> gateways)
        {
            Logger.TraceInfo("RemoteAccessViewModel.GetGateways");

            // Gateways is replaced even with null or an empty list, so both collections always
            // describe the same input.
            GatewaysList.Clear();
            Gateways = gateways;

            if (gateways == null || gateways.Count == 0)
            {
                Logger.TraceInfo("No Gateways found");
                return;
            }

            // Natural ordering puts, for example, "GW2" before "GW10", and the displayed list
            // follows that order.
            foreach (ExtendedGatewayDTO gateway in gateways.OrderBy(g=>g.Name, new NaturalStringComparer()))
            {
                var gatewayData = new GatewayConfigData(gateway);
                gatewayData.ParentViewModel = this;
                GatewaysList.Add(gatewayData);

                Logger.TraceInfo("Added gateway '{0}' to the list", gateway.Name);
            }

            Logger.TraceInfo("No of gateways: {0}", GatewaysList.Count);
        }

        private void CheckForSecurityWarning()
        {
            // The warning shows only when remote access is on and the auth site is not in
            // passthrough mode.
            if (!IsAGPassThroughEnabled && IsRemoteAccessEnabled)
            {
                ShouldDisplayWarning = true;
            }
            else
            {
                ShouldDisplayWarning = false;
            }
        }

        private void ValidateInternal()
        {
            if (SelectedRemoteAccessType.RemoteAccessType == RemoteAccessTypeDto.None)
            {
                IsValid = true;
                InvalidReason = string.Empty;
            }
            else
            {
                // For example, one selected gateway with no default is still invalid; one gateway
                // that is also the default is valid.
                IsValid = SelectedGatewaysList.Count > 0 && DefaultGateway != null;
                // The reason text is set whenever a real type is chosen, even when IsValid is
                // true.
                InvalidReason = Resources.WizardPageRemoteAccess_AtLeastOneGatewayMustBeSelected;
            }
        }

        /// <summary>
        /// Adds a checked item to the selection or removes an unchecked one, matching by ID. It
        /// then rebuilds SelectedGatewaysList in natural name order, keeps the previous default if
        /// it is still selected, and notifies listeners.
        /// </summary>
        private void UpdateSelectedGatewayList(GatewayConfigData changedItem)
        {
            try
            {
                if (changedItem == null)
                {
                    return;
                }

                // Check if the item is already present in the list.
                GatewayConfigData gatewayConfigData =
                    SelectedGatewaysList.FirstOrDefault(
                        selectedGateway => selectedGateway.ID.Equals(changedItem.ID));

                // Convert to list here because i need to call a sort method later and sort can't be applied directly on observable collection
                List<GatewayConfigData> updatedSelectedGatewayList = SelectedGatewaysList.ToList();

                // The item is now being checked so we need to add it to the selected gateway list.
                if (changedItem.IsChecked != null && (bool) changedItem.IsChecked)
                {
                    if (gatewayConfigData == null)
                    {
                        updatedSelectedGatewayList.Add(changedItem);
                        Logger.TraceInfo("Added '{0}' to selected gateways list", changedItem.Name);
                    }
                }
                else // The item is now unchecked so we need to remove it from the selected gateway list.
                {
                    if (gatewayConfigData != null)
                    {
                        updatedSelectedGatewayList.Remove(gatewayConfigData);
                        Logger.TraceInfo("Removed '{0}' from GatewaysNameList", changedItem.Name);
                    }
                }

                // The current default is captured so that SetDefaultGateway can check whether it
                // survived the change.
                GatewayConfigData previousDefaultGateway = DefaultGateway;

                SelectedGatewaysList.Clear();
                foreach (
                    GatewayConfigData selectedGatewayConfigData in
                        updatedSelectedGatewayList.OrderBy(elem => elem.Name, new NaturalStringComparer()))
                {
                    SelectedGatewaysList.Add(selectedGatewayConfigData);
                }

                // Re-picking the default after the refill also revalidates, through the
                // DefaultGateway setter.
                SetDefaultGateway(previousDefaultGateway);
                SelectedGatewaysChanged();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the selection can be left partly
                // rebuilt.
                Logger.TraceException(ex, "Exception in UpdateSelectedGatewayList");
            }
        }

        /// <summary>
        /// Chooses the default: null when nothing is selected; otherwise the previous default if
        /// its ID is still selected, else the first gateway in sorted order.
        /// </summary>
        private void SetDefaultGateway(GatewayConfigData previousDefaultGateway)
        {
            if (previousDefaultGateway == null)
                Logger.TraceInfo("SetDefaultGateway: previous is null");
            else
                Logger.TraceInfo("SetDefaultGateway: previous is {0}", previousDefaultGateway.Name);

            if (SelectedGatewaysList.Count <= 0)
            {
                Logger.TraceInfo("SelectedGatewaysList was empty");
                DefaultGateway = null;
                return;
            }

            if (previousDefaultGateway == null)
            {
                Logger.TraceInfo("Default gateway was null");
                // With no earlier default, the first gateway by natural name order becomes the
                // default.
                DefaultGateway = SelectedGatewaysList[0];
                return;
            }

            GatewayConfigData foundPrevious =
                SelectedGatewaysList.FirstOrDefault(
                    selectedGateway => selectedGateway.ID.Equals(previousDefaultGateway.ID));
            if (foundPrevious == null)
            {
                Logger.TraceInfo("Default gateway was removed from list");
                DefaultGateway = SelectedGatewaysList[0];
                return;
            }

            Logger.TraceInfo("Default gateway still in list");
            // The default is the instance from the list, which may differ from the previous object
            // that has the same ID.
            DefaultGateway = foundPrevious;
        }

        /// <summary>
        /// Raised with a Reset action after each selection rebuild, rather than with per-item add
        /// or remove details.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> SelectedGatewaysListChanged;

        private void SelectedGatewaysChanged()
        {
            if (SelectedGatewaysListChanged != null)
            {
                SelectedGatewaysListChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
