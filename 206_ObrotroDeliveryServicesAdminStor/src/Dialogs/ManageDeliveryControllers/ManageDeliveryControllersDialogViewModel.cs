/*
 * Drives the dialog that edits a store's delivery controllers and its user-to-farm mappings.
 * SetStore loads the store object and turns its farm configuration into FarmViewModel entries in
 * DeliveryControllersViewModel. It then assigns the user mappings, and only after that subscribes
 * to changes in the controller collection. Every later add, remove or rename goes through the
 * collection-changed handler, which renames farms inside the mappings and recomputes the mappings
 * summary, icons, buttons and per-controller warnings in UpdateDialog. Saving writes the
 * controller list back as the default farm set, rewrites the mappings only when
 * UserMappingsChanged is set, and refreshes token validation for every store that shares the
 * authentication service.
 */
using FarmType = Obrotro.StoreFront.Model.Store.FarmType;
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Resources = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.StoreFront.Model.Store;

#endregion

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers
{
    /// <summary>
    ///     The ManageDeliveryControllers single UI / Store dialog view model.
    /// </summary>
    public class ManageDeliveryControllersDialogViewModel : StoreDialogViewModelBase
    {
        /// <summary>
        ///     Backing privates.
        /// </summary>
        private string userMappingsSummary;
        /// <summary>
        /// The command fields are built lazily on the first read of their properties and are then
        /// reused for the life of the view model.
        /// </summary>
        private ICommand userMappingsCommand;
        /// <summary>
        /// Holds the mapping collection assigned in SetStore; RenameFarm edits its entries in place
        /// rather than replacing the collection.
        /// </summary>
        private UserFarmMappings userMappings;
        private string userMappingsCommandText;
        private bool showUserMappingsIcon;
        private ICommand userMappingsClearCommand;
        private string userMappingsToolTip;
        private Icon userMappingsIcon;
        private bool showUserMappingButton;
        private bool showUserMappingClearButton;

        /// <summary>
        ///     Constructor. Initializes the main view model.
        /// </summary>
        public ManageDeliveryControllersDialogViewModel()
        {
            // Created here so the collection exists before SetStore fills it and subscribes to its
            // changes.
            DeliveryControllersViewModel = new DeliveryControllersViewModel();
            // Gives the controllers view model this dialog's message box provider, so prompts
            // raised there go through the same provider.
            DeliveryControllersViewModel.MessageBoxProvider = MessageBoxProvider;
            Description = Resources.ManageDeliveryControllersDialog_Description;
        }

        /// <summary>
        ///     The current store being edited.
        /// </summary>
        public StoreService StoreModel { get; private set; }

        /// <summary>
        ///     The view model representing the delivery controllers collection view.
        /// </summary>
        public DeliveryControllersViewModel DeliveryControllersViewModel { get; private set; }

        /// <summary>
        ///     Indicates the store being used for this dialog, is using anonymous authentication.
        /// </summary>
        public bool IsAnonymousStore
        {
            // Reads the flag from StoreSummary rather than from StoreModel.
            get { return StoreSummary.IsAnonymous; }
        }

        /// <summary>
        ///     Shows exclamation mark if user mappings are not valid.
        /// </summary>
        public bool ShowUserMappingsIcon
        {
            get { return showUserMappingsIcon; }
            set
            {
                // PropertyChanged is raised only on a real change, so repeated UpdateDialog passes
                // that set the same value cause no extra binding refresh; the other notifying
                // setters here follow the same pattern.
                if (value != showUserMappingsIcon)
                {
                    showUserMappingsIcon = value;
                    InvokePropertyChanged("ShowUserMappingsIcon");
                }
            }
        }

        /// <summary>
        ///     Displays the number of selected user mappings, or the text "Not Configured" if no mappings have been set.
        /// </summary>
        public string UserMappingsSummary
        {
            get { return userMappingsSummary; }
            set
            {
                if (userMappingsSummary != value)
                {
                    userMappingsSummary = value;
                    InvokePropertyChanged("UserMappingsSummary");
                }
            }
        }

        /// <summary>
        ///     Sets the tool tip for the user mapping summary area.
        /// </summary>
        public string UserMappingsToolTip
        {
            get { return userMappingsToolTip; }
            set
            {
                if (userMappingsToolTip != value)
                {
                    userMappingsToolTip = value;
                    InvokePropertyChanged("UserMappingsToolTip");
                }
            }
        }

        /// <summary>
        ///     Displays the "X" or "!" in the user mapping summary area.
        /// </summary>
        public Icon UserMappingsIcon
        {
            get { return userMappingsIcon; }
            set
            {
                if (userMappingsIcon != value)
                {
                    userMappingsIcon = value;
                    InvokePropertyChanged("UserMappingsIcon");
                }
            }
        }

        /// <summary>
        ///     Store user mappings.
        /// </summary>
        public UserFarmMappings UserMappings
        {
            get { return userMappings; }

            set
            {
                // There is no equality check, so assigning even the same collection recomputes the
                // whole user-mapping UI through UpdateDialog. That method also reads the delivery
                // controllers, so the controller collection should be filled first.
                userMappings = value;
                UpdateDialog();
            }
        }

        /// <summary>
        ///     True if user mappings changed while the Manage Delivery Controllers dialog is open.
        /// </summary>
        public bool UserMappingsChanged { get; set; }

        /// <summary>
        ///     Shows the clear button for user mappings.
        /// </summary>
        public bool ShowUserMappingClearButton
        {
            get { return showUserMappingClearButton; }
            set
            {
                if (value != showUserMappingClearButton)
                {
                    showUserMappingClearButton = value;
                    InvokePropertyChanged("ShowUserMappingClearButton");
                }
            }
        }

        /// <summary>
        ///     Shows the Configure/Edit user mappings button.
        /// </summary>
        public bool ShowUserMappingButton
        {
            get { return showUserMappingButton; }
            set
            {
                if (value != showUserMappingButton)
                {
                    showUserMappingButton = value;
                    InvokePropertyChanged("ShowUserMappingButton");
                }
            }
        }

        /// <summary>
        ///     Command to show user mappings dialog.
        /// </summary>
        public ICommand UserMappingsCommand
        {
            // Created once on first access and given this view model as its context.
            get { return userMappingsCommand ?? (userMappingsCommand = new UserFarmMappingsCommand(this)); }
        }

        /// <summary>
        ///     Display string for user mappings command.
        /// </summary>
        public string UserMappingsCommandText
        {
            get { return userMappingsCommandText; }
            set
            {
                if (value != userMappingsCommandText)
                {
                    userMappingsCommandText = value;
                    InvokePropertyChanged("UserMappingsCommandText");
                }
            }
        }

        /// <summary>
        ///     Command to clear user mappings.
        /// </summary>
        public ICommand UserMappingsClearCommand
        {
            get
            {
                // Created once on first access and given this view model, like
                // UserMappingsCommand.
                return userMappingsClearCommand ?? (userMappingsClearCommand = new UserFarmMappingsClearCommand(this));
            }
        }

        /// <summary>
        ///     Called when the dialog has become active.
        /// </summary>
        /// <param name="store">The store being edited.</param>
        public override void SetStore(StoreSiteSummary store)
        {
            // This line dereferences store.IISSiteDetails, so a null store or null site details
            // fails here before any state is changed.
            Logger.TraceInfo("ManageDeliveryControllersDialogViewModel.SetStore: {0}", store.IISSiteDetails.FriendlyName);
            base.SetStore(store);

            // Loads the store object for the site; its farm configuration and user mappings are
            // the source for the dialog's initial state.
            StoreModel = StoresBL.GetStoreObject(store.IISSiteDetails);
            // Fills the controller collection before UserMappings is assigned, because the
            // UserMappings setter runs UpdateDialog, which branches on the controller count.
            GetFarmViewModelsFromModel();
            UserMappings = StoreModel.UserFarmMappings;

            // Subscribes only after the initial fill, so the Add events raised while loading never
            // reach OnDeliveryControllersCollectionChanged.
            DeliveryControllersViewModel.DeliveryControllers.CollectionChanged +=
                OnDeliveryControllersCollectionChanged;

            Logger.TraceInfo(
                "ManageDeliveryControllersDialogViewModel.SetStore: {0} delivery controllers", 
                DeliveryControllersViewModel.DeliveryControllers.Count);
        }

        /// <summary>
        ///     Cancel button in dialog clicked.
        /// </summary>
        protected override void CancelInternal(object sender, DoWorkEventArgs args)
        {
            // With no pending mapping edits, the cancel proceeds directly; with pending edits, the
            // user is first asked to confirm discarding them.
            if (UserMappingsChanged)
            {
                DispatchWork(
                    () =>
                        {
                            // Choosing Cancel in the prompt sets args.Cancel, which keeps the
                            // dialog open with its edits; any other result takes the normal cancel
                            // path.
                            if (MessageBoxProvider.Show(
                                Resources.ManageDeliveryControllersDialog_CancelMessageBox_Title,
                                Resources.ManageDeliveryControllersDialog_CancelMessageBox_Message,
                                Resources.ManageDeliveryControllersDialog_CancelMessageBox_WindowTitle,
                                CustomMessageBoxButton.OKCancel,
                                CustomMessageBoxIcon.Warning) == CustomMessageBoxResult.Cancel)
                            {
                                args.Cancel = true;
                            }
                            else
                            {
                                base.CancelInternal(sender, args);
                            }
                        },
                        false);
            }
            else
            {
                base.CancelInternal(sender, args);
            }
        }

        /// <summary>
        ///     Saves the store object and related data.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            // The default farm set is emptied and refilled in the order the controllers appear in
            // the view model, so removed controllers drop out and the saved order matches the
            // list.
            var farmset = StoreSummary.GetDefaultFarmSet();

            farmset.Farms.Clear();
            foreach (var farmViewModel in DeliveryControllersViewModel.DeliveryControllers)
            {
                farmset.Farms.Add(farmViewModel.Farm);
            }

            StoresBL.UpdateFarmSet(StoreSummary.IISSiteDetails, farmset);

            if (UserMappingsChanged)
            {
                // Load store config again and update UserMappings. Concurrency issues are already resolved
                // by StoresBL.
                var localStoreObject = StoresBL.GetStoreObject(StoreSummary.IISSiteDetails);
                // The mappings are reloaded after UpdateFarmSet so the object saved below carries
                // the farm set just written. The stored mappings are then replaced wholesale by a
                // snapshot array of the dialog's mappings, not merged.
                localStoreObject.UserFarmMappings.Clear();
                localStoreObject.UserFarmMappings.AddUserFarmMappings(UserMappings.ToArray());

                StoresBL.SaveStoreObject(localStoreObject);
            }

            // Update the validation service for all stores using the same auth service
            if (StoreSummary.AuthSummary != null)
            {
                // Example: if two stores use this authentication service and each has one farm
                // set, allFarmsets holds both, and token validation is rebuilt from that combined
                // list rather than from this store alone.
                var stores = StoresController.GetStoresUsingAuthService(StoreSummary.AuthSummary);
                var allFarmsets = stores.SelectMany(summary => summary.Farmsets).ToList();
                // Resolved from the IoC container at save time instead of being held as a field.
                var authenticationBl = IoC.Resolve<IAuthenticationBL>();
                authenticationBl.UpdateTokenValidationServicesForAppController(StoreSummary.AuthSummary.IISSiteDetails, allFarmsets);
            }
        }

        /// <summary>
        ///     Checks to see if dialog data is valid in an overridable manner.
        /// </summary>
        protected override void ValidateInternal()
        {
            // An empty controller list is the only state this check rejects; at least one
            // controller is required.
            if (DeliveryControllersViewModel.DeliveryControllers.Count == 0)
            {
                IsValid = false;
                InvalidReason = Resources.ManageDeliveryControllersDialogViewModel_YouMustSpecifyAtLeastOneDeliveryController;
            }
            else
            {
                IsValid = true;
            }
        }

        /// <summary>
        ///     Callback for when items in the delivery controllers collection change.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event args.</param>
        private void OnDeliveryControllersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move and Reset actions match neither branch and change nothing; Add and Remove only
            // recompute the UI when mappings exist.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
            {
                // User has added or removed a delivery controller, so reset defaults.
                // Not removing delivery controller references from user mappings, since user mappings themselves were not modified.
                if (UserMappings != null)
                {
                    UpdateDialog();
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // User has changed a delivery controller name. Update user mappings if farm name changed.
                if (UserMappings != null && UserMappings.Count > 0 && e.OldItems != null && e.NewItems != null &&
                    e.OldItems.Count == e.NewItems.Count)
                {
                    // Old and new items are paired by position. For example, replacing "FarmA"
                    // with "FarmB" at the same index renames FarmA to FarmB throughout the
                    // mappings and marks them changed, so Save rewrites them.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        var oldFarmViewModel = e.OldItems[i] as FarmViewModel;
                        var newFarmViewModel = e.NewItems[i] as FarmViewModel;

                        // Equals on strings is ordinal and case-sensitive, so a change from
                        // "farma" to "FarmA" also counts as a rename.
                        if (oldFarmViewModel != null && newFarmViewModel != null &&
                            !oldFarmViewModel.Name.Equals(newFarmViewModel.Name))
                        {
                            RenameFarm(oldFarmViewModel.Name, newFarmViewModel.Name);
                            UserMappingsChanged = true;
                        }
                    }

                    // Need to update dialog for server name changes
                    UpdateDialog();
                }
            }
        }

        /// <summary>
        ///     Renames a farm in all user mappings.
        /// </summary>
        /// <param name="oldName">Previous name of the farm.</param>
        /// <param name="newName">New name of the farm.</param>
        private void RenameFarm(string oldName, string newName)
        {
            // Walks every farm set in every user mapping. In each primary and backup list, only
            // the first entry equal to oldName is replaced, in place, so the list order is kept.
            foreach (var userFarmMapping in UserMappings)
            {
                foreach (var equivalentFarmSet in userFarmMapping.FarmSets)
                {
                    var index = equivalentFarmSet.PrimaryFarms.IndexOf(oldName);
                    if (index >= 0)
                    {
                        equivalentFarmSet.PrimaryFarms[index] = newName;
                    }

                    index = equivalentFarmSet.BackupFarms.IndexOf(oldName);
                    if (index >= 0)
                    {
                        equivalentFarmSet.BackupFarms[index] = newName;
                    }
                }
            }
        }

        /// <summary>
        ///     Determines the state of the UI for user mappings based on the delivery controllers and the user mappings.
        /// </summary>
        private void UpdateDialog()
        {
            // There are three UI states: no controllers; a single controller with no mappings; and
            // every other case, where the mappings button is offered.
            if (DeliveryControllersViewModel.DeliveryControllers.Count == 0)
            {
                DeliveryControllersViewModel.IsMultiSiteConfigured = false;
                ShowUserMappingsIcon = true;
                ShowUserMappingButton = false;
                ShowUserMappingClearButton = false;
                UserMappingsIcon = Icon.None;
                UserMappingsToolTip = Resources.ManageDeliveryControllersDialog_UserMappingsNotApplicable_Tooltip;
                UserMappingsSummary = Resources.ManageDeliveryControllersDialog_UserMappingsNotApplicable_Text;

                foreach (var farmViewModel in DeliveryControllersViewModel.DeliveryControllers)
                {
                    farmViewModel.ShowWarningIcon = false;
                }
            }
            else if (DeliveryControllersViewModel.DeliveryControllers.Count == 1 && UserMappings.Count == 0)
            {
                // A single controller with no mappings gets the same not-applicable state as an
                // empty list. A single controller with existing mappings falls to the last branch,
                // so those mappings stay visible and can be cleared.
                DeliveryControllersViewModel.IsMultiSiteConfigured = false;
                ShowUserMappingsIcon = true;
                ShowUserMappingButton = false;
                ShowUserMappingClearButton = false;
                UserMappingsIcon = Icon.None;
                UserMappingsToolTip = Resources.ManageDeliveryControllersDialog_UserMappingsNotApplicable_Tooltip;
                UserMappingsSummary = Resources.ManageDeliveryControllersDialog_UserMappingsNotApplicable_Text;

                foreach (var farmViewModel in DeliveryControllersViewModel.DeliveryControllers)
                {
                    farmViewModel.ShowWarningIcon = false;
                }
            }
            else
            {
                // From here the mappings button is always shown; its text and the clear button
                // depend on whether any mappings exist.
                UserMappingsToolTip = null;
                UserMappingsIcon = Icon.Information;
                ShowUserMappingButton = true;

                if (UserMappings.Count == 0)
                {
                    // With no mappings, the button reads Configure, the clear button is hidden and
                    // no controller is flagged.
                    UserMappingsSummary = Resources.ManageDeliveryControllersDialog_UserMappingsNotConfigured_Text;
                    ShowUserMappingsIcon = false;
                    ShowUserMappingClearButton = false;
                    UserMappingsCommandText =
                        Resources.ManageDeliveryControllersDialog_UserMappingsButton_ConfigureText;
                    DeliveryControllersViewModel.IsMultiSiteConfigured = false;

                    foreach (var farmViewModel in DeliveryControllersViewModel.DeliveryControllers)
                    {
                        farmViewModel.ShowWarningIcon = false;
                    }
                }
                else
                {
                    UserMappingsSummary = Resources.ManageDeliveryControllersDialog_UserMappingsConfiguredText;
                    ShowUserMappingsIcon = true;
                    ShowUserMappingClearButton = true;
                    UserMappingsCommandText = Resources.ManageDeliveryControllersDialog_UserMappingsButton_EditText;
                    DeliveryControllersViewModel.IsMultiSiteConfigured = true;

                    // Collects every farm name referenced as primary or backup anywhere in the
                    // mappings. For example, mappings that name A and B, with controllers A, B and
                    // C, set ShowWarningIcon on C only. Lookups use default string equality, so
                    // they are case-sensitive.
                    var allFarmReferences = new HashSet<string>();
                    foreach (var equivalentFarmSet in UserMappings.SelectMany(ufm => ufm.FarmSets))
                    {
                        allFarmReferences.UnionWith(equivalentFarmSet.PrimaryFarms);
                        allFarmReferences.UnionWith(equivalentFarmSet.BackupFarms);
                    }

                    foreach (var farmViewModel in DeliveryControllersViewModel.DeliveryControllers)
                    {
                        // show error if farm not referenced anywhere.
                        farmViewModel.ShowWarningIcon = !allFarmReferences.Contains(farmViewModel.Name);
                    }
                }
            }
        }

        /// <summary>
        ///     Converts from model-format delivery controllers to view model format.
        /// </summary>
        private void GetFarmViewModelsFromModel()
        {
            // Rebuilds a presentation Farmset from the store's farms configuration. Timeouts go
            // from TimeSpan to whole seconds with the fraction cut off, so 90.7 seconds becomes
            // 90.
            var farmset = new Farmset
                              {
                                  Name = StoreModel.FarmsConfiguration.Name,
                                  FarmsetSettings =
                                      {
                                          CommunicationTimeout = (int)StoreModel.FarmsConfiguration.CommunicationTimeout.TotalSeconds,
                                          ConnectionTimeout = (int)StoreModel.FarmsConfiguration.ConnectionTimeout.TotalSeconds,
                                          EnableFileTypeAssociation = StoreModel.FarmsConfiguration.EnableFileTypeAssociation,
                                          MultiFarmAuthenticationMode = StoreModel.FarmsConfiguration.MultiFarmAuthenticationMode,
                                          PooledSockets = StoreModel.FarmsConfiguration.PooledSockets,
                                          ServerCommunicationAttempts = StoreModel.FarmsConfiguration.ServerCommunicationAttempts
                                      }
                              };

            foreach (var farm in StoreModel.FarmsConfiguration.Farms)
            {
                // Port numbers become strings, and the transport enum is matched by its ToString
                // name. A transport value that GetXmlTransportTypeFromModel does not know throws,
                // and the exception leaves SetStore.
                var farmSettings = new FarmSettings
                                       {
                                           FarmName = farm.FarmName,
                                           LoadBalance = farm.LoadBalance,
                                           XMLValidationEnabled = farm.XMLValidationEnabled,
                                           XMLValidationSecret = farm.XMLValidationSecret,
                                           Platform = GetPlatfromFromModel(farm.FarmType),
                                           Port = farm.Port.ToString(),
                                           SSLRelayPort = farm.SSLRelayPort.ToString(),
                                           TransportType = GetXmlTransportTypeFromModel(farm.TransportType.ToString()),
                                           AllFailedBypassDuration = farm.AllFailedBypassDuration,
                                           BypassDuration = farm.BypassDuration,
                                           MaxFailedServersPerRequest = farm.MaxFailedServersPerRequest,
                                           TicketTimeToLive = farm.TicketTimeToLive
                                       };

                farmSettings.Servers.AddRange(farm.Servers);
                farmSettings.Zones.AddRange(farm.Zones);
                farmset.Farms.Add(farmSettings);
            }

            foreach (var farmSetting in farmset.Farms)
            {
                // Each FarmSettings is wrapped in a FarmViewModel and appended in the
                // configuration's order; this fill happens before the change handler is attached.
                DeliveryControllersViewModel.DeliveryControllers.Add(new FarmViewModel(farmSetting));
            }
        }

        /// <summary>
        ///     Helper function for converting model to view model transport types.
        /// </summary>
        private XmlServiceTransport GetXmlTransportTypeFromModel(string transportType)
        {
            // The comparison is exact and case-sensitive. "SSL" maps to the relay transport, and
            // any other string, including lower-case forms, throws ArgumentOutOfRangeException.
            if ("HTTPS".Equals(transportType))
            {
                return XmlServiceTransport.HTTPS;
            }
            else if ("HTTP".Equals(transportType))
            {
                return XmlServiceTransport.HTTP;
            }
            else if ("SSL".Equals(transportType))
            {
                return XmlServiceTransport.SslRelay;
            }
            else
            {
                throw new ArgumentOutOfRangeException("transportType");
            }
        }

        /// <summary>
        ///     Helper function for converting model to view model farm types.
        /// </summary>
        private Platform GetPlatfromFromModel(FarmType farmType)
        {
            // Maps the four known farm types one to one; any other value throws
            // ArgumentOutOfRangeException, which propagates out of SetStore through
            // GetFarmViewModelsFromModel.
            switch (farmType)
            {
                case FarmType.XenMobile:
                    return Platform.XenMobile;
                case FarmType.VDIinaBox:
                    return Platform.VDIinaBox;
                case FarmType.XenApp:
                    return Platform.XenApp;
                case FarmType.RalveVan:
                    return Platform.RalveVan;
                default:
                    throw new ArgumentOutOfRangeException("farmType");
            }
        }
    }
}
