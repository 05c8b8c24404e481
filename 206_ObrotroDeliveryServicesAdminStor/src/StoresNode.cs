/*
 * Provides the console's stores node: it sets up the stores business logic and its PowerShell
 * module providers, shows the stores overview, and offers actions to create stores and to manage
 * gateways, beacons, provisioning export and the default IIS site. Initialize must run first,
 * because it fills the IoC container, stores the shared StoresViewModel, subscribes to events and
 * registers the node with Navigator. Store lists arrive through service-changed events and are
 * handed to StoresViewModel, and gateway changes can trigger a fresh store list. After setup
 * creates a new deployment, OnSetupComplete switches the node to Full mode and sets a static flag.
 * The next Full mode change then opens the create-store wizard once. The wizard records the new
 * store's name in NewlyCreatedStoreName, and the next store notification passes it to SetStores
 * and then clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Obrotro.Console.CommonControls.Services;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel.Powershell;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.DefaultWebsite;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageBeacons;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.ActiveDirectoryService;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell;
using Obrotro.DeliveryServices.Admin.Wing.PowerShell;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.ServiceRecords.Admin.Model.PowerShell;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Presentation.Events;
using StandardVerbs = Microsoft.ManagementConsole.StandardVerbs;
using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.Stores
{
    /// <summary>
    /// Scope node for stores, picked up through the PluggableScopeNode attribute.
    /// </summary>
    [PluggableScopeNode]
    public class StoresNode : PluggableScopeNodeBase
    {
        /// <summary>
        /// Action ids used by GetActions to build the action pane and to pick out the items removed
        /// when no stores exist. Both separators share ActionSeparatorId.
        /// </summary>
        public const string CreateStoreId = "CreateStore";
        public const string ManageBeaconsActionId = "ManageBeacons";
        public const string ManageGatewaysActionId = "ManageGateways";
        public const string ExportAllProvisioningFileId = "ExportAllProvisioningFile";
        public const string SetDefaultIISSiteId = "SetDefaultIISSite";
        public const string CreateWebsiteId = "CreateWebsite";
        public const string ActionSeparatorId = "ActionSeparatorId";

        /// <summary>
        /// Set once in Initialize from a container-controlled registration. Every handler that
        /// reads it depends on Initialize having run first.
        /// </summary>
        private StoresViewModel StoresViewModel { get; set; }
        /// <summary>
        /// Static, so it is shared by all instances. OnSetupComplete sets it, and
        /// OnConsoleModePropertyChanged clears it after showing the wizard. It also decides whether
        /// a mode change opens the create-store wizard at all.
        /// </summary>
        private static bool ShowCreateWizardOnConsoleModeChange { get; set; }
        /// <summary>
        /// IIS friendly name of the store just created by the wizard. OnServiceChanged hands it to
        /// SetStores once and then resets it to empty.
        /// </summary>
        private string NewlyCreatedStoreName { get; set; }

        internal static bool AGBasicPasswordRequired { get; set; }

        /// <summary>
        /// Initializes the scope node.
        /// If any action is required when a node is created in Mmc, it should be done in
        /// this function.
        /// </summary>
        public override void Initialize()
        {
            // Logs the static wizard flag, which can already be set by an earlier instance.
            Logger.TraceInfo("StoresNode.Initialize: show Create Wizard = {0}", ShowCreateWizardOnConsoleModeChange);

            // ContainerControlledLifetimeManager makes this registration a singleton in the
            // container. Most registrations below are resolved straight after registering, so the
            // instance is built now rather than on first use.
            IoC.RegisterType<IStoresBL, StoresBL>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager(), false);
            // Several providers share the IPowerShellModuleProvider interface and are told apart
            // only by their registration names. The same names must be used when resolving them.
            IoC.RegisterType<IPowerShellModuleProvider, WebReceiverObjectPowerShell>("Obrotro.StoreFront.WebReceiver", new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            IoC.RegisterType<IPowerShellModuleProvider, StoresObjectPowerShell>("Obrotro.StoreFront.Stores", new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            IoC.RegisterType<IPowerShellModuleProvider, AuthenticationObjectPowerShell>("Obrotro.StoreFront.Authentication", new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            IoC.RegisterType<IPowerShellModuleProvider, RoamingObjectPowerShell>("Obrotro.StoreFront.Roaming", new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            // Eager resolution creates the business logic and each named module provider during
            // Initialize.
            IoC.Resolve<IStoresBL>();
            IoC.Resolve<IPowerShellModuleProvider>("Obrotro.StoreFront.WebReceiver");
            IoC.Resolve<IPowerShellModuleProvider>("Obrotro.StoreFront.Stores");
            IoC.Resolve<IPowerShellModuleProvider>("Obrotro.StoreFront.Authentication");
            IoC.Resolve<IPowerShellModuleProvider>("Obrotro.StoreFront.Roaming");

            IoC.RegisterType<IAuthenticationBL, AuthenticationBL>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager(), false);
            IoC.Resolve<IAuthenticationBL>();

            IoC.RegisterType<IWebReceiversBL, WebReceiversBL>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager(), false);
            IoC.Resolve<IWebReceiversBL>();

            IoC.RegisterType<ILegacySupportBL, LegacySupportBL>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager(), false);
            IoC.Resolve<ILegacySupportBL>();

            // The service-record stores module is registered by name like the other providers and
            // is also a container singleton.
            IoC.RegisterType<IPowerShellModuleProvider, StoreServiceRecordBL>("ServiceRecordStoresModule", new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            IoC.Resolve<IPowerShellModuleProvider>("ServiceRecordStoresModule");

            IoC.RegisterType<IRoamingBL, RoamingBL>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager(), false);
            IoC.Resolve<IRoamingBL>();

            // Created eagerly so the singleton overview view model exists before any view asks for
            // it.
            IoC.RegisterType<StoreOverviewViewModel>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            IoC.Resolve<StoreOverviewViewModel>();

            IoC.RegisterType<StoresViewModel>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager());
            // The resolved singleton is kept, so this node and any other resolver of
            // StoresViewModel see the same object.
            StoresViewModel = IoC.Resolve<StoresViewModel>();

            // No lifetime manager is given here, so Unity's default transient lifetime applies.
            // Each later Resolve of "FarmsModule" builds a new instance.
            IoC.RegisterType<IPowerShellModuleProvider, FarmsPowerShellModule>("FarmsModule");
            IoC.Resolve<IPowerShellModuleProvider>("FarmsModule");

            // Register ActiveDirectoryService
            IoC.RegisterType<IActiveDirectoryService, ActiveDirectoryService>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager(), false);
            // Both Active Directory services are registered as singletons but are not resolved
            // here. They are created when first requested.
            IoC.RegisterType<IActiveDirectoryUIService, ActiveDirectoryUIService>(new Microsoft.Practices.Unity.ContainerControlledLifetimeManager(), false);

            // Refresh is the only standard verb enabled, and it leads to the Refresh override
            // below.
            EnabledStandardVerbs = StandardVerbs.Refresh;
            DisplayName = Resources.StoresNode_DisplayName;
            PluginDescription = Resources.FullModeBtn_Text;
            PluginIconSource = GetIconSource();            
            // Attaches the overview form view that hosts StoresOverviewControl, titled with the
            // node's display name.
            AttachTypedFormViewDescription<MMCViewHost<StoresOverviewControl>, StoresFormView>(Resources.StoresNode_DisplayName);

            // Extensions are gathered from six categories into one list. The list is later passed
            // to SetExtensionColumns.
            IPluginDiscovery discoverer = IoC.Resolve<IPluginDiscovery>();
            Extensions.AddRange(discoverer.DiscoverExtensions("Stores"));
            Extensions.AddRange(discoverer.DiscoverExtensions("Authentication"));
            Extensions.AddRange(discoverer.DiscoverExtensions("Roaming"));
            Extensions.AddRange(discoverer.DiscoverExtensions("ReceiverForWeb"));
            Extensions.AddRange(discoverer.DiscoverExtensions("Gateways"));
            Extensions.AddRange(discoverer.DiscoverExtensions("Beacons"));

            // Subscriptions and the icon are set up before Navigator.Register. SetupIcon needs
            // SnapIn to already be available.
            SetUpEventHandlers();
            SetupIcon();

            Navigator.Register(this);
        }

        private void SetUpEventHandlers()
        {
            // The filter lets only store notifications through. PublisherThread runs the handler
            // synchronously on the publishing thread. Passing false keeps only a weak reference to
            // the subscriber.
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>()
                .Subscribe(OnServiceChanged, ThreadOption.PublisherThread, false, item => item.IsForStores());

            // Gateways need to be revalidated after changes in the gateway
            EventAggregator.GetEvent<ServiceChangedNotificationEvent>()
                .Subscribe(OnGatewaysChanged, ThreadOption.PublisherThread, false, item => item.IsForGateways());

            // Configure event handlers
            EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Subscribe(OnConsolePropertyChanged);
            // Setup completion may switch this node to Full mode and arm the create-store wizard.
            EventAggregator.GetEvent<SetupCompleteEvent>().Subscribe(OnSetupComplete);
            // Requests from elsewhere to show the wizard are filtered by service name inside the
            // handler.
            EventAggregator.GetEvent<RequestShowWizardEvent>().Subscribe(OnRequestShowCreateStoreWizard);
            // Beacon configuration requests carry the snap-in to use as the dialog parent.
            EventAggregator.GetEvent<ConfigureBeaconsEvent>().Subscribe(OnConfigureBeacons, threadOption: ThreadOption.PublisherThread, keepSubscriberReferenceAlive: false);
        }

        /// <summary>
        /// Initializes the data within the scope node.
        /// This is called after the plugin is initialized so that indvidiual plugins can fetch data when they are ready, rather tha
        /// all plugins trying to fetch data in their Initialize.
        /// </summary>
        public override void InitializeData()
        {
            // The internal beacon is ensured only outside first-use mode; first-use mode goes
            // straight to loading the store list.
            if (AdminConsoleMode != OperationMode.FirstUse)
            {
                BeaconsController.EnsureThereIsAnInternalBeacon();
            }
            // Loads the store list in every mode. The resulting store notification reaches
            // OnServiceChanged.
            StoresController.RefreshStoreList();
        }

        protected override void SetExtensionColumns(List<GridColumnViewModel> extensionColumns)
        {
            // Forwards the discovered extension columns to the grid view model.
            StoresViewModel.SetExtensionsColumns(extensionColumns);

        }

        protected override GridColumnViewModel GetIdentityColumn()
        {
            // This node supplies no identity column, so it returns null.
            return null;
        }

        public override void Refresh(AsyncStatus status)
        {
            // In first-use mode a Refresh does not reload the store list.
            if (AdminConsoleMode != OperationMode.FirstUse)
            {
                StoresController.RefreshStoreList();
            }

        }
        public override System.Windows.Controls.UserControl GetViewControl(FormView view, string requestingPluginName)
        {
            // The full configuration control is built only for the "Root" plugin and only in Full
            // mode. Any other caller gets null.
            if ("Root".Equals(requestingPluginName) && (Mode == OperationMode.Full))
            {
                FullConfigControl fullModeControl = new FullConfigControl();
                fullModeControl.Initialize(this, view);
                return fullModeControl;
            }

            return null;
        }

        public override IList<ActionsPaneItemWrapper> GetActions()
        {
            // Items are added in display order. Separators split create/export, gateways/beacons
            // and the default-site action.
            var actions = new List<ActionsPaneItemWrapper>();

            actions.AddRange(new[]
            {
                ScopeNodeActionHelper.CreateAction(CreateStoreId, Resources.StoresNode_CreateStore_ActionName, Resources.StoresNode_CreateStore_ActionDescription, this, OnCreateStoreAction),
                ScopeNodeActionHelper.CreateAction(ExportAllProvisioningFileId, Resources.StoresNode_ExportAllProvisioningFile_ActionName, Resources.StoresNode_ExportAllProvisioningFile_ActionDescription, null, OnExportAllProvisioningFileAction),
                ScopeNodeActionHelper.CreateActionSeparator(ActionSeparatorId),
                ScopeNodeActionHelper.CreateAction(ManageGatewaysActionId, Resources.StoresNode_ManageGateways_ActionName, Resources.StoresNode_ManageGateways_ActionDescription, this, OnManageGatewaysAction),
                ScopeNodeActionHelper.CreateAction(ManageBeaconsActionId, Resources.StoresNode_ManageBeacons_ActionName, Resources.StoresNode_ManageBeacons_ActionDescription, this, OnManageBeaconsAction),
                ScopeNodeActionHelper.CreateActionSeparator(ActionSeparatorId),
                ScopeNodeActionHelper.CreateAction(SetDefaultIISSiteId, Resources.StoresNode_SetDefaultIISSite_ActionName, Resources.StoresNode_SetDefaultIISSite_ActionDescription, this, OnSetDefaultIISSiteAction)
            });

            // When there are no store summaries, export-all and set-default-IIS-site are removed
            // because both need at least one store. Except then yields the remaining items in
            // their original order.
            if (!StoresController.AllStoreSummaries.Any())
            {
                return actions.Except(actions.Where(action => action.Id == ExportAllProvisioningFileId || action.Id == SetDefaultIISSiteId)).ToList();
            }
            return actions;
        }

        private void OnServiceChanged(ServiceChangedEventArgs eventArgs)
        {
            // A payload that is not a List<StoreSiteSummary> becomes null here and is still passed
            // to SetStores.
            var newStoreSummaries = eventArgs.Payload as List<StoreSiteSummary>;

            StoresViewModel.SetStores(newStoreSummaries, NewlyCreatedStoreName);
            // Clearing the name after one use means only the first notification after creation
            // selects the new store.
            NewlyCreatedStoreName = string.Empty;

            if (Mode == OperationMode.Full)
            {
                // Only Full mode publishes all store summaries as the node's Context.
                Context = StoresController.AllStoreSummaries;
            }
        }

        private void OnGatewaysChanged(ServiceChangedEventArgs eventArgs)
        {
            // Payloads that are not gateway lists are ignored.
            var gateways = eventArgs.Payload as List<ExtendedGatewayDTO>;
            if (gateways == null)
            {
                return;
            }
            // Stores with a null GatewayKeys count as having no gateways.
            var hasStoresWithGateways = StoresViewModel.Stores.Any(store => (store.GatewayKeys != null) && (store.GatewayKeys.Count > 0));
            var gatewayExistsForService = gateways.Any(gateway => (gateway.ServicesUsingGateway != null) && (gateway.ServicesUsingGateway.Count > 0));

            // Both values are already computed, so the non-short-circuit | only combines them. For
            // example, a gateway used by no service still triggers a refresh if any store lists a
            // gateway key.
            if (gatewayExistsForService | hasStoresWithGateways)
            {
                // rerun the list
                StoresController.RefreshStoreList();
            }
        }

        private void OnConsolePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            Logger.TraceInfo("StoresNode.OnConsolePropertyChanged: {0}, {1}", args.Property, args.NewValue);
            // Only Mode changes are passed on, and OnConsoleModePropertyChanged checks the
            // property again.
            if (args.Property == ConsoleProperty.Mode)
            {
                OnConsoleModePropertyChanged(args);
            }
        }

        private void OnCreateStoreAction(object sender, SyncActionEventArgs e)
        {
            ShowCreateStoreWizard();
        }

        private void OnExportAllProvisioningFileAction(object sender, SyncActionEventArgs args)
        {
            // Export uses every store summary. GetActions shows this action only when at least one
            // summary exists.
            RemoteAccessController.OpenExportAllProvisioningFile(ScopeNode.SnapIn, StoresController.AllStoreSummaries);
        }

        private void OnManageGatewaysAction(object sender, SyncActionEventArgs args)
        {
            // ensure that GatewayList service refreshed to show latest info
            var gateways = StoresController.GetGateways(true);

            // The using block disposes the dialog host once the modal dialog closes.
            using (MMCDialogHost<ManageGatewaysDialog, ManageGatewaysDialogViewModel> dialog = new MMCDialogHost<ManageGatewaysDialog, ManageGatewaysDialogViewModel>())
            {
                // Loads the freshly fetched gateways into the dialog before it is shown.
                dialog.ViewModel.GatewaysViewModel.SetGateways(gateways, true);
                SnapIn.Console.ShowDialog(dialog);
            }
        }

        private void OnManageBeaconsAction(object sender, SyncActionEventArgs e)
        {
            Logger.TraceInfo("StoresNode.OnManageBeaconsAction, SnapIn as parent window.");
            // The action path always passes this node's SnapIn as the parent.
            ShowManageBeaconsDialog(SnapIn);
        }

        private void OnSetDefaultIISSiteAction(object sender, SyncActionEventArgs args)
        {
            using (MMCDialogHost<DefaultWebsiteControl, DefaultWebsiteViewModel> dialog = new MMCDialogHost<DefaultWebsiteControl, DefaultWebsiteViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.SetDefaultIISSiteDialog_Title;
                dialog.ViewModel.Initialize();

                SnapIn.Console.ShowDialog(dialog);
            }
        }

        private void OnConfigureBeacons(ServiceEventArgs args)
        {
            Logger.TraceInfo("StoresNode.OnConfigureBeacons");
            // we only need SnapIn from both parameter, either can be passed in.
            NamespaceSnapInBase snapIn = args.Payload as NamespaceSnapInBase;
            // A payload that is not a snap-in arrives here as null and takes the parentless path
            // below.
            ShowManageBeaconsDialog(snapIn);
        }

        private void ShowManageBeaconsDialog(NamespaceSnapInBase parentSnapIn)
        {
            Logger.TraceInfo("StoresNode.ShowManageBeaconsDialog");
            using (MMCDialogHost<ManageBeacons, ManageBeaconViewModel> dialog = new MMCDialogHost<ManageBeacons, ManageBeaconViewModel>())
            {
                // The dialog works on whichever store is selected in the stores view, which may be
                // none.
                dialog.ViewModel.SetStore(StoresViewModel.SelectedStore);

                // SnapIn sometimes can be null, if not then use it as the parent form, which means wrapping around the dialog.
                if (parentSnapIn != null)
                {
                    Logger.TraceInfo("StoresNode.ShowManageBeaconsDialog: SnapIn as parent window.");
                    // here we want to display the dialog on top of the snapin windows
                    parentSnapIn.Console.ShowDialog(dialog);
                }
                else
                {
                    Logger.TraceInfo("StoresNode.ShowManageBeaconsDialog: SnapIn was null.");
                    // With no snap-in, the dialog is shown modally on its own.
                    dialog.ShowDialog();
                }
            }
        }

        // This method only handles on ConsoleMode change to "Full"
        private void OnConsoleModePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            // Entered only for Mode changes, after OnConsolePropertyChanged has already filtered
            // them.
            Logger.TraceInfo("StoresNode.OnConsoleModePropertyChanged: {0} changed to {1}", args.Property, args.NewValue);

            // The wizard opens on a mode change only when OnSetupComplete has armed the static
            // flag.
            if (args.Property != ConsoleProperty.Mode || !ShowCreateWizardOnConsoleModeChange)
            {
                return;
            }
            
            // The new value is parsed by its string form, so it must name or number an
            // OperationMode member or Enum.Parse throws.
            OperationMode opMode = (OperationMode)Enum.Parse(typeof(OperationMode), args.NewValue.ToString());

            if (opMode != OperationMode.Full)
            {
                return;
            }

            // ShowCreateStoreWizard blocks until the wizard closes. Only after that is the flag
            // cleared, so later mode changes do not reopen it.
            ShowCreateStoreWizard();

            ShowCreateWizardOnConsoleModeChange = false;

            // set mode to full afte store create
            if (!string.IsNullOrEmpty(NewlyCreatedStoreName))
            {
                Logger.TraceInfo("StoresNode.OnConsoleModePropertyChanged: Setting Mode to Full after IC wizard");
                NewlyCreatedStoreName = string.Empty;
                Mode = OperationMode.Full;
            }
        }

        private void OnSetupComplete(SetupCompleteEventArgs args)
        {
            // Logs the current mode and the completed setup state before deciding anything.
            Logger.TraceInfo("StoresNode.OnSetupComplete: Mode={0}, state={1}", Mode, args.CompletedState);

            // Once already in Full mode, setup completion changes nothing.
            if (Mode == OperationMode.Full)
            {
                return;
            }

            // Only a newly created deployment switches to Full mode and arms the wizard for the
            // next Full mode change.
            if (args.CompletedState == SetupCompletedState.CreatedNewDeployment)
            {
                Mode = OperationMode.Full;
                ShowCreateWizardOnConsoleModeChange = true;
            }
        }

        private void OnRequestShowCreateStoreWizard(ServiceEventArgs args)
        {
            Logger.TraceInfo("StoresNode.OnRequestShowCreateStoreWizard: {0}, Mode={1}, ModeChange={2}, args={3}", args.ServiceName, Mode, ShowCreateWizardOnConsoleModeChange, args.Payload);

            // Requests for other services are ignored.
            if (!args.IsForStores())
            {
                return;
            }

            // Any wizard still referenced by WizardController is cancelled before a new one is
            // shown.
            CancelWizard();
            ShowCreateStoreWizard();
        }

        private void ShowCreateStoreWizard()
        {
            Logger.TraceInfo("StoresNode.ShowCreateStoreWizard");

            // The using statement stores the resolved controller in WizardController and disposes
            // it when the block ends. The property still refers to that controller afterward.
            using (WizardController = IoC.Resolve<CreateStoreWizardController>())
            {
                ((CreateStoreWizardController)WizardController).ShowWizardOnConsoleModeChange = ShowCreateWizardOnConsoleModeChange;
                // Results other than OK add nothing.
                if (DialogResult.OK == ShowWizard(Resources.CreateStoreServiceWizardController_ShowWizard_FormCaption))
                {
                    var createStoreViewModel = (CreateStoreViewModel)WizardController.ViewModel;
                    if (createStoreViewModel.StoreSiteSummary != null)
                    {
                        // The new store's name is recorded before AddStore, so it is in place for
                        // the next OnServiceChanged, which passes it to SetStores.
                        SelectNewlyCreatedStore();

                        StoresController.AddStore(createStoreViewModel.StoreSiteSummary);
                        // When the new store uses the web receiver's default site, the first web
                        // receiver's URL becomes the default IIS site URL. With no web receivers,
                        // the URL is left as it was.
                        if (createStoreViewModel.ServiceLocation.IsWebReceiverDefaultSite)
                        {
                            var firstWebReceiver = createStoreViewModel.StoreSiteSummary.WebReceiverSummaries.FirstOrDefault();
                            if (firstWebReceiver != null)
                            {
                                StoresController.DefaultIisSiteUrl = firstWebReceiver.Url;
                            }
                        }
                    }
                }
            }
        }

        private void SelectNewlyCreatedStore()
        {
            // The name is recorded only while the controller, its view model and its Creating
            // value are all non-null.
            if (WizardController != null && WizardController.ViewModel != null && WizardController.ViewModel.Creating != null)
            {
                // Casts to CreateStoreViewModel and reads StoreSiteSummary, which the caller has
                // already checked is not null.
                var siteFriendlyName = ((CreateStoreViewModel)WizardController.ViewModel).StoreSiteSummary.IISSiteDetails.FriendlyName;
                Logger.TraceInfo("StoresNode.SelectNewlyCreatedStore: CreatedStoreName {0}", siteFriendlyName);
                NewlyCreatedStoreName = siteFriendlyName;
            }
        }

        private void CancelWizard()
        {
            // With no wizard shown yet, there is nothing to cancel.
            if (WizardController == null)
            {
                return;
            }

            WizardController.CancelWizard();
        }

        private void SetupIcon()
        {
            // The 16-pixel icon's strip index is used for both the normal and the selected image.
            var smallBitmap = Admin.Presentation.WPFUtils.ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Stores_h32bit_16.png");
            int smallImageIndex = SnapIn.SmallImages.AddStrip(smallBitmap);

            ImageIndex = smallImageIndex;
            SelectedImageIndex = smallImageIndex;

            // The 32-pixel icon is added to the large image list, but its index is not stored.
            var largeBitmap = Admin.Presentation.WPFUtils.ImageUtils.GetBitmapFromPackUri("pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Stores_h32bit_32.png");
            SnapIn.LargeImages.AddStrip(largeBitmap);
        }

        /// <summary>
        /// Localizable(false) keeps this pack URI out of localization. It is the same 32-pixel
        /// image that SetupIcon loads.
        /// </summary>
        [Localizable(false)]
        private static string GetIconSource()
        {
            return "pack://application:,,,/Obrotro.Console.CommonControls;Component/DeliveryServicesImages/001_Stores_h32bit_32.png";
        }
    }
}
