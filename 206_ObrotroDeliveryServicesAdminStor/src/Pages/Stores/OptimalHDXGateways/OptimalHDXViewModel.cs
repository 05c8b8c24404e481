/*
 * Backs the Optimal HDX page of a store's settings, where farms and zones are mapped to gateways.
 * SetStore loads the store's configuration and adds one list item for the no-gateway choice and
 * one per cached gateway that has Secure Ticket Authority URLs. It then fills those items from the
 * stored optimal gateway mappings. SaveChanges clears all stored mappings and writes them again
 * from the items that hold farms or zones. Gateways created through the shared gateways view model
 * join the cache and the list while the page is open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Resources = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    public class OptimalHDXViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// Name under which the stored configuration records the mapping with no gateway;
        /// PopulateUI routes that entry to the first list item.
        /// </summary>
        private const string NullGateway = "_";

        private bool enableOptimalHDX;

        private bool enabledOnDirectAccess;

        private EditFarmMappingCommand editFarmMappingCommand;

        private ManageZoneMappingCommand manageZoneMappingCommand;

        public DeliveryControllerItemViewModel selectedDeliveryController = null;

        #region Constructors and finalizers

        /// <summary>
        /// Creates a new ViewModel that is not initialized.
        /// </summary>

        public OptimalHDXViewModel()
        {
            this.StoresBL = IoC.Resolve<IStoresBL>();
            this.RoamingBL = IoC.Resolve<IRoamingBL>();
            this.DeliveryControllerItems = new ObservableCollection<DeliveryControllerItemViewModel>();
            this.AvailableFarmsList = new List<string>();
            // Loaded once per page. Both building the items and saving look up gateways in this
            // list, and it grows when gateways are created from this page.
            this.CachedGateways = StoresController.GetGateways(true);
            this.GatewaysViewModel = new GatewaysViewModel();
            // Lets a gateway added from this page appear as a new item without reloading the
            // store.
            this.GatewaysViewModel.Gateways.CollectionChanged += this.OnGatewaysCollectionChanged;
            this.Headers = new List<object>
                               {
                                   new HDXGatewayItem(HDXGatewayItemType.NotSet),
                                   new Separator(),
                                   new HDXGatewayItem(HDXGatewayItemType.NoGateway),
                                   new Separator()
                               };
            this.Footers = new List<object>
                               {
                                   new HDXGatewayItem(HDXGatewayItemType.NewGateway)
                               };
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Farms of the store not yet mapped to any item; filled in SetStoreImpl and trimmed in
        /// PopulateUI.
        /// </summary>
        public List<string> AvailableFarmsList { get; private set; }

        public ObservableCollection<object> Gateways { get; private set; }

        public DeliveryControllerItemViewModel SelectedDeliveryController
        {
            get
            {
                return this.selectedDeliveryController;
            }
            set
            {
                // Notifies even when the same item is assigned again.
                this.selectedDeliveryController = value;
                this.OnPropertyChanged("SelectedDeliveryController");
            }
        }

        /// <summary>
        /// Property indicating If Optimal gateway enalbed for direct access
        /// </summary>
        public bool EnabledOnDirectAccess
        {
            get
            {
                return this.enabledOnDirectAccess;
            }

            set
            {
                if (this.enabledOnDirectAccess != value)
                {
                    // Pushes the new value onto every stored optimal gateway entry of the loaded
                    // store, so SetStore must have run first. The DirectAccess flags on the list
                    // items are not touched.
                    this.enabledOnDirectAccess = value;
                    foreach (OptimalGatewayForFarms item in this.storeService.OptimalGatewaysForFarms)
                    {
                        item.EnabledOnDirectAccess = value;
                    }

                    this.OnPropertyChanged("EnabledOnDirectAccess");
                }
            }
        }

        public bool EnabledOptimalHDX
        {
            get
            {
                return this.enableOptimalHDX;
            }

            set
            {
                if (this.enableOptimalHDX != value)
                {
                    this.enableOptimalHDX = value;
                    this.OnPropertyChanged("EnabledOptimalHDX");
                }
            }
        }

        public ObservableCollection<DeliveryControllerItemViewModel> DeliveryControllerItems { get; private set; }

        /// <summary>
        /// Command used to add new Gateway
        /// </summary>
        public AddGatewayCommand AddGatewayCommand
        {
            get
            {
                return (AddGatewayCommand)this.GatewaysViewModel.AddGatewayCommand;
            }
        }

        /// <summary>
        /// Command used to edit the selections of farm and gateway mappings
        /// </summary>
        public EditFarmMappingCommand EditFarmMappingCommand
        {
            get
            {
                // Created on first read and reused afterwards; the command receives this view
                // model.
                return this.editFarmMappingCommand ?? (this.editFarmMappingCommand = new EditFarmMappingCommand(this));
            }
        }

        /// <summary>
        /// Command used to edit the selections of zone and gateway mappings
        /// </summary>
        public ManageZoneMappingCommand ManageZoneMappingCommand
        {
            get
            {
                return this.manageZoneMappingCommand ?? (this.manageZoneMappingCommand = new ManageZoneMappingCommand(this));
            }
        }
        #endregion

        #region Private Properties

        private List<object> Headers { get; set; }

        private List<object> Footers { get; set; }

        private GatewaysViewModel GatewaysViewModel { get; set; }

        private IStoresBL StoresBL { get; set; }

        private IRoamingBL RoamingBL { get; set; }

        private List<ExtendedGatewayDTO> CachedGateways { get; set; }

        /// <summary>
        /// Set by SetStoreImpl. The save and clear calls read the site id, virtual path or details
        /// from it, so they need SetStore to have run.
        /// </summary>
        private StoreSiteSummary StoreSummary { get; set; }

        private StoreService storeService { get; set; }

        #endregion

        public override void UpdateIsValidFlags()
        {
            // The page has no input that can be invalid, so it always reports valid.
            this.IsValid = true;
        }

        /// <summary>
        /// Sets the IsDirty flag.
        /// </summary>
        public void SetDirty()
        {
            // Marks the page changed through DispatchWork, the same route SetStore takes.
            this.DispatchWork(() => { this.IsDirty = true; }, false);
        }

        /// <summary>
        /// Called when the page is shown.
        /// </summary>
        public override void OnShow()
        {
        }

        /// <summary>
        /// Display name of this advanced page.
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.OptimalHDX_Title_Display_Name_Text; }
        }

        /// <summary>
        /// Title text for this advanced page.
        /// </summary>
        public override string TitleText
        {
            get { return Resources.OptimalHDX_Title_Text; }
        }

        /// <summary>
        /// Description text for this advanced page.
        /// </summary>
        public override string DescriptionText
        {
            get { return Resources.OptimalHDX_Description_Text; }
        }

        /// <summary>
        /// Set the StoreSiteSummary associated with the OptimalHDXGateways page.
        /// </summary>
        /// <param name="storeSummary"></param>
        public void SetStore(StoreSiteSummary storeSummary)
        {
            // View might not be 'initialized' yet, so use DispatchWork
            this.DispatchWork(() => { this.SetStoreImpl(storeSummary); }, false);
        }

        /// <summary>
        /// The functionality for saving all changes made on the OptimalHDXGateways
        /// </summary>
        public override void SaveChanges()
        {
            HandleSelectGatewaySave();
        }
        private void HandleSelectGatewaySave()
        {
            // Everything stored is removed first, so any mapping not written below is dropped from
            // the store.
            this.ClearConfig();

            // Items count only if they hold at least one farm or zone. Example: a gateway item
            // with farms {A} and no zones is saved, while one with both empty is skipped.
            var normalGateways = DeliveryControllerItems.Where(x => x.Gateway.ActionType == HDXGatewayItemType.Gateway && (!CollectionUtils.IsNullOrEmpty(x.Farms) || !CollectionUtils.IsNullOrEmpty(x.Zones))).ToList();
            var noGateways = DeliveryControllerItems.Where(x => x.Gateway.ActionType == HDXGatewayItemType.NoGateway && (!CollectionUtils.IsNullOrEmpty(x.Farms) || !CollectionUtils.IsNullOrEmpty(x.Zones))).ToList();

            if (normalGateways.Any())
            {
                foreach (var item in normalGateways)
                {
                    // Matched by exact name among cached gateways with ticket authority URLs; when
                    // none matches, that item's mapping is not written. DirectAccess is inverted
                    // when passed, mirroring the inversion in PopulateUI.
                    var gateway = CachedGateways.FirstOrDefault(x => x.Name == item.Gateway.Name && x.SecureTicketAuthorityURLs.Count > 0);
                    if (gateway != null)
                    {
                        this.RoamingBL.AddStoreOptimalGateway(this.StoreSummary.IISSiteDetails.Id, this.StoreSummary.IISSiteDetails.VirtualPath, gateway.ID, item.Farms.ToList(), gateway.RequestTicketTwoSTA, !item.DirectAccess, item.Zones.ToList());
                    }
                }
            }

            if (noGateways.Any())
            {
                foreach (var item in noGateways)
                {
                    // SetStoreImpl creates a single no-gateway item, so this loop normally runs
                    // once.
                    StoresBL.SetFarmsWithNullOptimalGateway(this.StoreSummary.IISSiteDetails, item.Farms.ToList(), item.Zones.ToList());
                }
            }
        }

        private void SetStoreImpl(StoreSiteSummary storeSummary)
        {
            this.StoreSummary = storeSummary;
            // The store object is loaded before the null check below, and its farm list seeds
            // AvailableFarmsList, from which PopulateUI then removes the assigned farms.
            storeService = StoresBL.GetStoreObject(this.StoreSummary.IISSiteDetails);
            if (this.StoreSummary != null)
            {
                // Get a list of available farms from storeService
                foreach (Farm item in this.storeService.FarmsConfiguration.Farms)
                {
                    this.AvailableFarmsList.Add(item.FarmName);
                }

                // Added first so it sits at index 0, which PopulateUI relies on for the "_" entry.
                this.AddDeliveryControllerWithEventSubscription(new DeliveryControllerItemViewModel(new HDXGatewayItem(HDXGatewayItemType.NoGateway), null));
                // Gateways with no Secure Ticket Authority URLs get no item, so they cannot be
                // chosen on this page.
                foreach (ExtendedGatewayDTO gateway in this.CachedGateways.Where(gateway => gateway.SecureTicketAuthorityURLs.Count > 0))
                {
                    this.AddDeliveryControllerWithEventSubscription(new DeliveryControllerItemViewModel(new HDXGatewayItem(gateway.Name), null));
                }   

                PopulateUI();
            }
        }

        private void AddDeliveryControllerWithEventSubscription(DeliveryControllerItemViewModel item)
        {
            DeliveryControllerItems.Add(item);
            // Subscribing lets a DirectAccess change on any item mark the page dirty; other
            // property changes are ignored.
            item.PropertyChanged += OnControllerPropertyChanged;
        }

        private void OnControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DirectAccess", StringComparison.OrdinalIgnoreCase))
            {
                this.SetDirty();
            }
        }

        private void PopulateUI()
        {
            // An empty mapping list turns the feature switch off; any stored entry turns it on.
            if (this.storeService.OptimalGatewaysForFarms.Count != 0)
            {
                this.EnabledOptimalHDX = true;
                foreach (OptimalGatewayForFarms optimalGatewayForFarms in this.storeService.OptimalGatewaysForFarms)
                {
                    if (optimalGatewayForFarms.Name == NullGateway)
                    {
                        foreach (string farm in optimalGatewayForFarms.Farms)
                        {
                            this.DeliveryControllerItems[0].Farms.Add(farm);
                            // A farm assigned anywhere is removed from the available list so it is
                            // not offered twice.
                            this.AvailableFarmsList.Remove(farm);
                        }

                        foreach (string zone in optimalGatewayForFarms.Zones)
                        {
                            this.DeliveryControllerItems[0].Zones.Add(zone);
                        }
                    }
                    else
                    {
                        DeliveryControllerItemViewModel gatewayViewModel = null;
                        // No break: if several items share the name, the last one is used. Entries
                        // whose gateway has no item, for example one without ticket authority
                        // URLs, are skipped and their farms stay available.
                        foreach (DeliveryControllerItemViewModel item in this.DeliveryControllerItems)
                        {
                            if (item.Gateway.Name != null && item.Gateway.Name == optimalGatewayForFarms.Name)
                            {
                                gatewayViewModel = item;
                            }
                        }

                        if (gatewayViewModel != null)
                        {
                            foreach (string farm in optimalGatewayForFarms.Farms)
                            {
                                gatewayViewModel.Farms.Add(farm);
                                this.AvailableFarmsList.Remove(farm);
                            }

                            foreach (string zone in optimalGatewayForFarms.Zones)
                            {
                                gatewayViewModel.Zones.Add(zone);
                            }

                            // The item's DirectAccess is the inverse of the stored flag. A stored
                            // true shows as false, and saving passes !false, so true is written
                            // back.
                            gatewayViewModel.DirectAccess = !optimalGatewayForFarms.EnabledOnDirectAccess;
                        }
                    }
                }
            }
            else
            {
                this.EnabledOptimalHDX = false;
            }
        }

        /// <summary>
        /// Removes the store's gateway associations, then clears the no-gateway farms and zones by
        /// passing null lists; HandleSelectGatewaySave relies on this blank state.
        /// </summary>
        private void ClearConfig()
        {
            //remove association between gateway and store
            this.RoamingBL.RemoveAllStoreOptimalGateway(this.StoreSummary.IISSiteDetails.Id, this.StoreSummary.IISSiteDetails.VirtualPath);

            //clear current selection of farms and zones for null gateway
            StoresBL.SetFarmsWithNullOptimalGateway(this.StoreSummary.IISSiteDetails, null, null);
        }

        private void OnGatewaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reacts only after a gateway has just been created through the add command; other
            // changes and Reset notifications are ignored.
            if (string.IsNullOrEmpty(this.GatewaysViewModel.NewlyCreatedGatewayName))
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                return;
            }

            // Name lookups here ignore case, so a gateway already in the cache is not added a
            // second time.
            var gateway = this.GatewaysViewModel.Gateways.FirstOrDefault(x => x.Name.Equals(this.GatewaysViewModel.NewlyCreatedGatewayName, StringComparison.OrdinalIgnoreCase));
            if (gateway == null || this.CachedGateways.Any(x => x.Name.Equals(gateway.Name, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            // Cached even without ticket authority URLs, but only gateways with URLs get a list
            // item.
            this.CachedGateways.Add(new ExtendedGatewayDTO(gateway));

            this.AddGatewayToDeliveryControllerMapping(gateway);
        }

        private void AddGatewayToDeliveryControllerMapping(GatewayDTO gatewayDTO)
        {
            if (gatewayDTO.SecureTicketAuthorityURLs != null && gatewayDTO.SecureTicketAuthorityURLs.Any())
            {
                this.AddDeliveryControllerWithEventSubscription(new DeliveryControllerItemViewModel(new HDXGatewayItem(gatewayDTO.Name), null));
            }
        }
    }

}
