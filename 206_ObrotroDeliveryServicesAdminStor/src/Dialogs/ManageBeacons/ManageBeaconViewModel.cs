/*
 * Backs a dialog that edits the roaming beacons. These are one internal beacon, either a default
 * built from the service URL or an address the user types, and a list of external beacons.
 * SetStore loads the current beacons from BeaconsController through DispatchWork. The add, edit
 * and remove commands call the internal methods, which queue their list changes the same way and
 * set isDirty. Validation requires a valid URL for a user-defined internal beacon and at least two
 * external beacons. Saving writes both through IRoamingBL, updates StoresController and
 * BeaconsController, and publishes StoreConfigurationChangedEvent for the store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageBeacons
{
    public class ManageBeaconViewModel : DialogViewModelBase,
                                         IDisposable,
                                         IAddEditRemoveListViewModel<BeaconDTO>
    {
        private readonly IRoamingBL roamingBL;

        private InternalBeaconType selectedInternalBeaconType;
        private BeaconDTO selectedExternalBeacon;

        private bool isInternalBeaconUserDefined;
        private string userDefinedInternalBeaconAddress;

        private BeaconDTO internalBeacon;

        /// <summary>
        /// Set when the external list or the internal beacon type changes. SaveChangesInternal
        /// returns without writing while it is false.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Only guards Dispose against repeated calls.
        /// </summary>
        private bool disposed;

        static ManageBeaconViewModel()
        {
            // RefreshBeacons relies on this order: index 0 is picked for a service-URL internal
            // beacon and index 1 for a user-defined one.
            InternalBeaconTypes = new List<InternalBeaconType>
            {
                new InternalBeaconType
                {
                    Caption = Resources.ManageBeaconsDialog_InternalBeacon_UseServiceUrl,
                    Type = InternalBeacon.ServiceUrl
                },
                new InternalBeaconType
                {
                    Caption = Resources.ManageBeaconsDialog_InternalBeacon_SpecifyBeaconAddress,
                    Type = InternalBeacon.UserDefined
                }
            };
        }

        public ManageBeaconViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            Logger.TraceInfo("ManageBeaconViewModel Constructing");

            WindowTitle = Resources.ManageBeaconsDialog_WindowTitle;

            ExternalBeacons = new System.Collections.ObjectModel.ObservableCollection<BeaconDTO>();

            AddBeacon = new AddBeaconCommand(this);
            EditBeacon = new EditBeaconCommand(this);
            RemoveBeacon = new RemoveBeaconCommand(this);

            this.roamingBL = IoC.Resolve<IRoamingBL>();
            this.isDirty = false;
        }

        public static List<InternalBeaconType> InternalBeaconTypes { get; private set; }

        public InternalBeaconType SelectedInternalBeaconType
        {
            get
            {
                return this.selectedInternalBeaconType;
            }

            set
            {
                // A null selection is ignored and keeps the current type.
                if (null == value)
                {
                    return;
                }

                // Compared by Type rather than by reference, so selecting another entry of the
                // same type changes nothing. Because the field starts null, the first non-null
                // assignment passes this check and sets isDirty, even when it comes from
                // RefreshBeacons loading the saved beacon.
                if (this.selectedInternalBeaconType == null || this.selectedInternalBeaconType.Type != value.Type)
                {
                    Logger.TraceInfo("SelectedInternalBeaconType: {0}", value.Type);

                    this.selectedInternalBeaconType = value;
                    // Kept in step with the type; ValidateInternal, SaveChangesInternal and
                    // RefreshBeacons read this flag rather than the type.
                    IsInternalBeaconUserDefined = this.selectedInternalBeaconType.Type == InternalBeacon.UserDefined;

                    this.isDirty = true;

                    InvokePropertyChanged("SelectedInternalBeaconType");
                }
            }
        }

        public bool IsInternalBeaconUserDefined
        {
            get
            {
                return this.isInternalBeaconUserDefined;
            }

            set
            {
                if (this.isInternalBeaconUserDefined != value)
                {
                    this.isInternalBeaconUserDefined = value;
                    InvokePropertyChanged("IsInternalBeaconUserDefined");
                }
            }
        }

        public ICommand AddBeacon { get; private set; }

        public ICommand EditBeacon { get; private set; }

        public ICommand RemoveBeacon { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<BeaconDTO> ExternalBeacons { get; private set; }

        public BeaconDTO SelectedExternalBeacon
        {
            get
            {
                return this.selectedExternalBeacon;
            }

            set
            {
                // There is no equality check, so PropertyChanged is raised on every assignment,
                // even when the value is unchanged.
                this.selectedExternalBeacon = value;
                InvokePropertyChanged("SelectedExternalBeacon");
            }
        }

        public string UserDefinedInternalBeaconAddress
        {
            get
            {
                return this.userDefinedInternalBeaconAddress;
            }

            set
            {
                if (this.userDefinedInternalBeaconAddress != value)
                {
                    this.userDefinedInternalBeaconAddress = value;
                    InvokePropertyChanged("UserDefinedInternalBeaconAddress");
                }
            }
        }

        private StoreSiteSummary StoreSummary { get; set; }

        /// <summary>
        /// The store is kept only so SaveChangesInternal can publish StoreConfigurationChangedEvent
        /// for it. The dispatched load then selects the first external beacon, or null when there
        /// are none.
        /// </summary>
        public void SetStore(StoreSiteSummary store)
        {
            this.StoreSummary = store;

            DispatchWork(() =>
            {
                RefreshBeacons();

                SelectedExternalBeacon = ExternalBeacons.FirstOrDefault();
            }, false);
        }

        internal void AddExternalBeacon(BeaconDTO beacon)
        {
            // Null is rejected here, before dispatch. The update and remove paths check for null
            // inside the dispatched work instead.
            if (null == beacon)
            {
                Logger.TraceError("OnAddExternalBeacon: Beacon is null");
                throw new ArgumentNullException("beacon");
            }

            Logger.TraceInfo("BeaconViewModel.AddExternalBeacon: {0}", beacon.Address);

            DispatchWork(() => OnAddExternalBeacon(beacon), false);
        }

        private void OnAddExternalBeacon(BeaconDTO beacon)
        {
            ExternalBeacons.Add(beacon);
            this.isDirty = true;
        }

        internal void UpdateExternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("UpdateExternalBeacon");
            DispatchWork(() => OnUpdateExternalBeacon(beacon), false);
        }

        /// <summary>
        /// Replaces the currently selected beacon at its position, not an item matched from the
        /// argument, and then reselects the new item. For example, with [A, B, C] and C selected, C
        /// is removed and the new beacon is inserted at index 2. If the selection is not in the
        /// list, IndexOf gives -1 and Insert throws ArgumentOutOfRangeException.
        /// </summary>
        private void OnUpdateExternalBeacon(BeaconDTO beacon)
        {
            if (null == beacon)
            {
                Logger.TraceError("OnUpdateExternalBeacon: Beacon is null.");
                throw new ArgumentNullException("beacon");
            }

            Logger.TraceInfo("BeaconViewModel.UpdateExternalBeacon: {0}", beacon.Address);

            var indexOfSelectedItem = ExternalBeacons.IndexOf(SelectedExternalBeacon);
            Logger.TraceInfo("BeaconViewModel.UpdateExternalBeacon: Index {0}", indexOfSelectedItem);

            ExternalBeacons.Remove(SelectedExternalBeacon);
            ExternalBeacons.Insert(indexOfSelectedItem, beacon);

            Logger.TraceInfo("BeaconViewModel.UpdateExternalBeacon: at Index {0} with Address '{1}'",
                                indexOfSelectedItem, ExternalBeacons[indexOfSelectedItem].Address);

            SelectedExternalBeacon = ExternalBeacons[indexOfSelectedItem];

            this.isDirty = true;
        }

        internal void RemoveExternalBeacon(BeaconDTO beacon)
        {
            Logger.TraceInfo("RemoveExternalBeacon");
            DispatchWork(() => OnRemoveExternalBeacon(beacon), false);
        }

        private void OnRemoveExternalBeacon(BeaconDTO beacon)
        {
            if (null == beacon)
            {
                Logger.TraceError("OnRemoveExternalBeacon: Beacon is null.");
                throw new ArgumentNullException("beacon");
            }

            Logger.TraceInfo("BeaconViewModel.RemoveExternalBeacon: {0}", beacon.Address);

            // Remove returns false and changes nothing for an item not in the list, but isDirty is
            // still set below.
            ExternalBeacons.Remove(beacon);

            this.isDirty = true;
        }

        protected override void ValidateInternal()
        {
            Logger.TraceInfo("BeaconViewModel.ValidateInternal");

            // A user-defined address is checked first. If it fails, the method returns with that
            // reason so the beacon-count check below does not overwrite it.
            if (IsInternalBeaconUserDefined)
            {
                var urlValidator = new UrlValidator();
                var urlValidationResult = urlValidator.Validate(UserDefinedInternalBeaconAddress);

                IsValid = urlValidationResult == UrlValidationResult.Valid;
                InvalidReason = IsValid ? string.Empty : Resources.ManageBeaconsDialog_InternalBeacon_YouMustSpecifyAValidUrl;

                if (!IsValid)
                {
                    return;
                }
            }

            // For example, one external beacon gives the "at least two" reason, while two or more
            // make the dialog valid.
            IsValid = ExternalBeacons.Count > 1;
            InvalidReason = IsValid ? string.Empty : Resources.ManageBeaconsDialog_YouMustConfigureAtLeastTwoExternalBeacons;
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("BeaconViewModel.SaveChangesInternal: {0}", this.isDirty);
            if (!this.isDirty)
            {
                return;
            }

            // When the internal beacon is not user defined, BeaconsController supplies the default
            // beacon and the typed address is ignored.
            var internalBeaconDTO = IsInternalBeaconUserDefined
                ? new BeaconDTO { Address = UserDefinedInternalBeaconAddress }
                : BeaconsController.CreateDefaultInternalBeacon();

            roamingBL.SetInternalBeacon(internalBeaconDTO);
            
            foreach (var externalBeacon in ExternalBeacons)
            {
                Logger.TraceInfo("External Beacons List: {0} added.", externalBeacon.Address);
            }
            // ToList gives each consumer its own list, separate from the bound
            // ObservableCollection.
            roamingBL.SetExternalBeacons(ExternalBeacons.ToList());           

            StoresController.UpdateBeaconsSummary(internalBeaconDTO, ExternalBeacons.ToList());

            // Reloads the controller's beacon summary after the write; this is the same summary
            // RefreshBeacons reads from.
            BeaconsController.RefreshBeacons();
            // StoreSummary is only set by SetStore, so without that call no change event is
            // published.
            if (StoreSummary != null)
            {
                IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<StoreConfigurationChangedEvent>().Publish(StoreSummary);
            }
        }

        /// <summary>
        /// Rebuilds the view from BeaconsController: it clears and refills ExternalBeacons, then
        /// uses the first internal beacon to choose the type. InternalBeacons[0] throws if the
        /// summary holds no internal beacon.
        /// </summary>
        private void RefreshBeacons()
        {
            ExternalBeacons.Clear();

            BeaconsController.RefreshBeacons();

            foreach (var externalBeacon in BeaconsController.BeaconsSummary.ExternalBeacons)
            {
                Logger.TraceInfo("Adding external beacon: [ID: {0}] [Address: {1}]", externalBeacon.ID, externalBeacon.Address);
                ExternalBeacons.Add(externalBeacon);
            }

            internalBeacon = BeaconsController.BeaconsSummary.InternalBeacons[0];

            SelectedInternalBeaconType = BeaconsController.BeaconAddressIsHostBaseUrl(internalBeacon)
                ? InternalBeaconTypes[0]
                : InternalBeaconTypes[1];

            // Reads the field the SelectedInternalBeaconType setter has just updated, so this must
            // follow that assignment. A service-URL beacon leaves the address empty.
            UserDefinedInternalBeaconAddress = isInternalBeaconUserDefined
                ? internalBeacon.Address
                : string.Empty;

            Logger.TraceInfo("Adding internal beacon: [ID: {0}] [Address: {1}] [User-defined: {2}]", internalBeacon.ID, internalBeacon.Address, IsInternalBeaconUserDefined);
        }

        #region Explicit interface methods

        BeaconDTO IAddEditRemoveListViewModel<BeaconDTO>.SelectedItem
        {
            get
            {
                return SelectedExternalBeacon;
            }

            set
            {
                // Writes the field directly, so unlike SelectedExternalBeacon no PropertyChanged
                // is raised.
                this.selectedExternalBeacon = value;
            }
        }

        bool IAddEditRemoveListViewModel<BeaconDTO>.HasSelectedItem
        {
            get { return null != SelectedExternalBeacon; }
        }

        System.Collections.ObjectModel.Collection<BeaconDTO> IAddEditRemoveListViewModel<BeaconDTO>.Items
        {
            // ObservableCollection derives from Collection, so the list commands work on the same
            // bound list.
            get { return ExternalBeacons; }
        }

        #endregion

        #region IDispose members

        /// <summary>
        /// Release resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs actual resource release.
        /// </summary>
        /// <param name="disposing">If true, will release managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the flag is recorded and Dispose releases nothing else; a second call returns
            // here.
            if (disposed)
            {
                return;
            }

            disposed = true;
        }

        #endregion
    }
}
