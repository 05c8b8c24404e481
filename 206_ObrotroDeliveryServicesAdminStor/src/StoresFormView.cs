/*
 * Drives the view for the stores node in the management console. The currently selected store is
 * kept as the view's Context. From that store the view builds the action-pane and context-menu
 * entries, opens the dialog or property pages each entry leads to, and gathers status messages
 * from the store, its authentication summary, its web receiver sites and the plug-in extensions.
 * InitializeView must run first: it resolves the store business logic, loads the "Stores" and
 * "Authentication" extensions, and subscribes to the selection, configuration-change and
 * request-action events. A published selection sets Context, which StoreSummary casts and every
 * action handler reads. Anonymous stores lose the authentication-methods and remote-access entries
 * and the user subscriptions page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.PropertyPage;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.LegacySupport;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageX1Site;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.RemoteAccess;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Resources = Obrotro.DeliveryServices.Admin.Stores.Properties.Resources;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Microsoft.ManagementConsole;
using Dialogs = Obrotro.DeliveryServices.Admin.Stores.Dialogs;
using Pages = Obrotro.DeliveryServices.Admin.Stores.Pages;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ConfigureReceiverWeb;
using Visibility = System.Windows.Visibility;
using MenuItem = Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu.MenuItem;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserSubscriptions;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.KerberosDelegation;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvertiseStore;
using Obrotro.StoreFront.Model.Store;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.Stores
{
    /// <summary>
    /// StoresFormView controls the UI for the "Stores" node.
    /// </summary>
    public class StoresFormView : PluggableScopeNodeViewBase
    {
        /// <summary>
        /// Shared identifiers for the action-pane entries and the context-menu items, so both lists
        /// can be filtered by the same Id string.
        /// </summary>
        public const string ManageX1SiteId = "ManageX1Site";

        public const string ManageDeliveryControllersId = "ManageDeliveryControllers";

        public const string StoresNodeSeparatorId = "StoresNodeSeparator";

        public const string EnableLegacySupportId = "EnableLegacySupportId";

        /// <summary>
        /// The Id string is "RemoveService", and that value, not the constant's name, is what the
        /// pane and menu carry.
        /// </summary>
        public const string RemoveStoreId = "RemoveService";

        public const string ConfigureStoreOptionsId = "ConfigureStore";

        public const string ConfigureRemoteAccessActionId = "ConfigureRemoteAccess";

        public const string ExportStoreProvisioningFileActionId = "ExportStoreProvisioningFile";

        /// <summary>
        /// The action list holds two separators, and their distinct Ids let the two be told apart.
        /// </summary>
        public const string ActionSeparatorId = "StoresViewActionSeparator";

        /// <summary>
        /// Built on the first SetContextMenuItems call that has a store, then reused for every
        /// later store. Anonymous stores get a filtered copy, so this list keeps all its items.
        /// </summary>
        private List<MenuItem> contextMenuItems;

        /// <summary>
        /// Built on the first GetViewActions call with a Context and reused afterwards. The
        /// handlers bound into it read StoreSummary when they run, so one list serves every store.
        /// </summary>
        private List<ActionsPaneItemWrapper> actionItems;

        /// <summary>
        /// Carries a failure out of OnRemoveStore, which runs as the progress-bar callback and has
        /// no way to return it. RemoveStore clears the field before starting and reads it after the
        /// progress bar.
        /// </summary>
        private Exception removeStoreException;

        [SuppressMessage("Microsoft.Usage", "CA1806: DoNotIgnoreMethodResults", MessageId = "Obrotro.DeliveryServices.Admin.SnapIn.ConfigurationModificationHelpers.#.ctor(Obrotro.DeliveryServices.Admin.SnapIn.AdminConsoleScopeNode)", Justification = "Creating the object registers the action of viewing the form view."),
         SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes", Justification = "View should load in case of any failure."),
         SuppressMessage("Microsoft.Design", "CA1062: Validate arguments of public methods.", MessageId = "0", Justification = "Not applicable as arguments are checked.")]
        protected override void InitializeView()
        {
            // Resolve the StoresBL to fetch store properties.
            StoresBL = IoC.Resolve<IStoresBL>();

            // Pull in the admin console extensions that are in the Stores node
            IPluginDiscovery pluginDiscovery = IoC.Resolve<IPluginDiscovery>();
            // Extensions from both services go into one Extensions list. The
            // AuthenticationExtensions property later picks out the "Authentication" ones by
            // ServiceName and type.
            Extensions.AddRange(pluginDiscovery.DiscoverExtensions("Stores"));

            // Pull in the admin console extensions that are in the Authentication service
            Extensions.AddRange(pluginDiscovery.DiscoverExtensions("Authentication"));

            // A selection change sets Context and refreshes status. A configuration change
            // rebuilds actions and status. An action request from another node can open a web
            // receiver dialog from this view.
            EventAggregator.GetEvent<StoreSelectionChangedEvent>().Subscribe(this.OnStoreSelectedChanged);
            EventAggregator.GetEvent<StoreConfigurationChangedEvent>().Subscribe(this.OnStoreConfigurationChanged);
            EventAggregator.GetEvent<RequestActionEvent>().Subscribe(this.OnRequestAction);
        }

        protected override void InitializeViewData()
        {
            // The shared StoresViewModel holds the current selection. Republishing it runs
            // OnStoreSelectedChanged, so a newly loaded view picks up the store already chosen.
            // With no selection nothing is published and Context is left alone.
            StoresViewModel storesViewModel = IoC.Resolve<StoresViewModel>();
            StoreSiteSummary selectedStore = storesViewModel.SelectedStore;
            if (selectedStore != null)
            {
                Logger.TraceInfo("Initializing Stores View Data");
                EventAggregator.GetEvent<StoreSelectionChangedEvent>().Publish(selectedStore);
            }
        }

        /// <summary>
        /// Gets the stores node, or null if the ScopeNode is not a StoresNode.
        /// </summary>
        private StoresNode StoresNode
        {
            // Null whenever the scope node is some other type. ConfigureReceiverForWeb returns
            // early in that case.
            get { return this.ScopeNode as StoresNode; }
        }

        /// <summary>
        /// Assigned in InitializeView. ConfigureStoreOptions and OnRemoveStore call through it, so
        /// it stays null until that has run.
        /// </summary>
        private IStoresBL StoresBL { get; set; }

        [SuppressMessage("Microsoft.Design", "CA1031: DoNotCatchGeneralExceptionTypes", Justification = "View should load in case of any failure."),
         SuppressMessage("Microsoft.Design", "CA2000:Dispose objects before losing scope", MessageId = "Obrotro.DeliveryServices.Admin.Utils.IoC.Resolve<Obrotro.DeliveryServices.Admin.Presentation.Banner.BannerNotificationModel>()", Justification = "Ownership of the business logic transfers to the caller"),
         SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods.", MessageId = "0", Justification = "This method should behave like a event."),
         SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", MessageId = "Obrotro.DeliveryServices.Admin.Presentation.FormView.FormViewBase.BindViewToViewModel", Justification = "The view can be bound in the constructor"),
         SuppressMessage("Microsoft.Usage", "CA1806: DoNotIgnoreMethodResults", MessageId = "Obrotro.DeliveryServices.Admin.SnapIn.ConfigurationModificationHelpers.#.ctor(Obrotro.DeliveryServices.Admin.SnapIn.AdminConsoleScopeNode)", Justification = "Creating the object registers the action of viewing the form view.")]
        protected override IList<ActionsPaneItemWrapper> GetViewActions()
        {
            // With no store selected the pane gets no store actions at all.
            if (Context == null)
            {
                Logger.TraceInfo("Store changed to null");
                return null;
            }

            Logger.TraceInfo("Store changed to " + StoreSummary.IISSiteDetails.FriendlyName);

            // The selected store's friendly name is passed as the display name for the group of
            // context actions.
            SetContextActionsDisplayName(StoreSummary.IISSiteDetails.FriendlyName);

            if (this.actionItems == null)
            {
                // Create the actions in the action pane
                this.actionItems = new List<ActionsPaneItemWrapper>
                {
                    ScopeNodeActionHelper.CreateActionSeparator(ActionSeparatorId),

                    ScopeNodeActionHelper.CreateAction(
                        ManageDeliveryControllersId,
                        Resources.StoresFormView_ManageDeliveryControllers_ActionName,
                        Resources.StoresFormView_ManageDeliveryControllers_ActionDescription,
                        this.ManageDeliveryControllers),

                    ScopeNodeActionHelper.CreateAction(
                        ManageX1SiteId,
                        Resources.StoresFormView_ManageX1Site_ActionText,
                        Resources.ManageX1Site_DialogDescription,
                        this.ManageX1Site),

                    ScopeNodeActionHelper.CreateAction(
                        "ManageAuthenticationMethods",
                        Resources.StoresFormView_ManageAuthenticationMethods_ActionName,
                        Resources.StoresFormView_ManageAuthenticationMethods_ActionDescription,
                        this.ManageAuthenticationMethods),

                    ScopeNodeActionHelper.CreateAction(
                        "ConfigureReceiverForWeb",
                        Resources.StoresFormView_ManageReceiverForWeb_ActionName,
                        Resources.StoresFormView_ManageReceiverForWeb_ActionDescription,
                        this.ConfigureReceiverForWeb),

                    ScopeNodeActionHelper.CreateAction(
                        StoresFormView.ConfigureRemoteAccessActionId,
                        Resources.StoresFormView_CfgRemoteAccess_ActionName,
                        Resources.StoresFormView_CfgRemoteAccess_ActionDescription,
                        this.ConfigureRemoteAccess),

                    ScopeNodeActionHelper.CreateAction(
                        StoresFormView.EnableLegacySupportId,
                        Resources.StoresFormView_EnableLegacySupport_ActionName,
                        Resources.StoresFormView_EnableLegacySupport_ActionDescription,
                        this.ConfigureLegacySupport),

                    ScopeNodeActionHelper.CreateAction(
                        StoresFormView.ConfigureStoreOptionsId,
                        Resources.StoresFormView_ConfigureStoreOptions_ActionName,
                        Resources.StoresFormView_ConfigureStoreOptions_ActionDescription,
                        this.ConfigureStoreOptions),

                    ScopeNodeActionHelper.CreateAction(
                        StoresFormView.ExportStoreProvisioningFileActionId,
                        Resources.StoresFormView_ExportStoreProvisioningFile_ActionName,
                        Resources.StoresFormView_ExportStoreProvisioningFile_ActionDescription,
                        this.ExportProvisioningFile),

                    ScopeNodeActionHelper.CreateActionSeparator(StoresNodeSeparatorId),

                    ScopeNodeActionHelper.CreateAction(
                        StoresFormView.RemoveStoreId,
                        Resources.StoresFormView_RemoveStore_ActionName,
                        Resources.StoresFormView_RemoveStore_ActionDescription,
                        this.RemoveStore)
                };
            }

            // For an anonymous store a new list is returned that leaves out the
            // authentication-methods and remote-access actions; the cached list is never changed.
            // Example: the 11 cached entries (two separators, nine actions) become 9 for an
            // anonymous store, and switching back to a non-anonymous store yields all 11 again.
            return StoreSummary.IsAnonymous ? actionItems.Except(actionItems.Where(action => action.Id == "ManageAuthenticationMethods" || action.Id == StoresFormView.ConfigureRemoteAccessActionId)).ToList() : actionItems;
        }

        protected override void SetContextMenuItems()
        {
            // Starts empty, so with no store the view model receives an empty menu rather than
            // keeping the previous store's items.
            List<MenuItem> contextMenuItems = new List<MenuItem>();

            if (StoreSummary != null)
            {
                if (this.contextMenuItems == null)
                {
                    // Labels strip every "&" from the action-pane resource strings. Each command
                    // calls its handler with null sender and args, the same handlers the action
                    // pane uses.
                    this.contextMenuItems = new List<MenuItem>
                    {
                        new MenuItem(
                            StoresFormView.ManageDeliveryControllersId,
                            Resources.StoresFormView_ManageDeliveryControllers_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.ManageDeliveryControllers(null, null))),

                        new MenuItem(
                            StoresFormView.ManageX1SiteId,
                            Resources.StoresFormView_ManageX1Site_ActionText.Replace("&", ""),
                            new RelayCommand(() => this.ManageX1Site(null, null))),
                            
                        new MenuItem(
                            "ManageAuthenticationMethods",
                            Resources.StoresFormView_ManageAuthenticationMethods_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.ManageAuthenticationMethods(null, null))),
                            
                            
                        new MenuItem(
                            "ConfigureReceiverForWeb",
                            Resources.StoresFormView_ManageReceiverForWeb_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.ConfigureReceiverForWeb(null, null))),
                            
                        new MenuItem(
                            StoresFormView.ConfigureRemoteAccessActionId,
                            Resources.StoresFormView_CfgRemoteAccess_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.ConfigureRemoteAccess(null, null))),

                        new MenuItem(
                            StoresFormView.EnableLegacySupportId,
                            Resources.StoresFormView_EnableLegacySupport_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.ConfigureLegacySupport(null, null))),

                        new MenuItem(
                            StoresFormView.ConfigureStoreOptionsId,
                            Resources.StoresFormView_ConfigureStoreOptions_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.ConfigureStoreOptions(null, null))),

                        new MenuItem(
                            StoresFormView.ExportStoreProvisioningFileActionId,
                            Resources.StoresFormView_ExportStoreProvisioningFile_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.ExportProvisioningFile(null, null))),

                        MenuItem.GetSeparator(),

                        new MenuItem(
                            StoresFormView.RemoveStoreId,
                            Resources.StoresFormView_RemoveStore_ActionName.Replace("&", ""),
                            new RelayCommand(() => this.RemoveStore(null, null)))
                    };
                }

                // Same Id filter as GetViewActions. The 10 cached items (nine commands and a
                // separator) become 8 for an anonymous store, and the cached list itself is
                // untouched.
                contextMenuItems = StoreSummary.IsAnonymous ? this.contextMenuItems
                    .Except(this.contextMenuItems.Where(menu => menu.Id == "ManageAuthenticationMethods" || menu.Id == StoresFormView.ConfigureRemoteAccessActionId)).ToList() : this.contextMenuItems;
            }

            StoresViewModel storesViewModel = IoC.Resolve<StoresViewModel>();
            // The view model is given the list on every call, including the empty case.
            storesViewModel.SetContextMenuItems(contextMenuItems);
        }

        /// <summary>
        /// Gets the StoreSummary associated with the Context.
        /// </summary>
        /// <exception cref="InvalidCastException">If Context was not a StoreSummary.</exception>
        protected StoreSiteSummary StoreSummary
        {
            // A direct cast, so a null Context gives null, which is why callers test StoreSummary
            // or Context for null first.
            get { return (StoreSiteSummary)Context; }
        }

        /// <summary>
        /// Gets the Authentication service extensions.
        /// </summary>
        public IList<AuthenticationExtensionBase> AuthenticationExtensions
        {
            // Recomputed from the shared Extensions list on each read, filtering by ServiceName
            // and then by type, so every caller gets a fresh list.
            get { return Extensions.Where(ce => ce.ServiceName == "Authentication").OfType<AuthenticationExtensionBase>().ToList(); }
        }

        #region View Event Handlers

        /// <summary>
        /// Points the view at a different store for display.
        /// </summary>
        /// <param name="storeSiteSummary">Store to display the information for.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303: Do not pass literals as localized parameters.", MessageId = "System.Windows.Forms.Cursor.set_Current(System.Windows.Forms.Cursor)", Justification = "Cursors don't need to be localized.")]
        private void OnStoreSelectedChanged(StoreSiteSummary storeSiteSummary)
        {
            // The wait cursor covers the extension updates and the status rebuild. The finally
            // block restores the earlier cursor even if one of them throws.
            Cursor previousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Set first because StoreSummary, AuthenticationExtensions users and
                // SetStatusMessages all read Context. A null store is accepted and simply leaves
                // the view with no store.
                Context = storeSiteSummary;

                if (storeSiteSummary != null && storeSiteSummary.AuthSummary != null)
                {
                    // Each authentication extension is pointed at the new store's authentication
                    // summary. A store without one leaves the extensions' summaries as they were.
                    foreach (AuthenticationExtensionBase authExtension in AuthenticationExtensions)
                    {
                        authExtension.AuthenticationSiteSummary = storeSiteSummary.AuthSummary;
                    }
                }

                this.SetStatusMessages();
            }
            finally
            {
                Cursor.Current = previousCursor;
            }
        }

        /// <summary>
        /// Call when a store has changed in some way.
        /// </summary>
        /// <param name="storeSiteSummary">New version of the store to display data for.</param>
        private void OnStoreConfigurationChanged(StoreSiteSummary storeSiteSummary)
        {
            // Both calls work from Context, which this handler does not change, so they reflect
            // the store already selected.
            this.SetContextActions();
            this.SetStatusMessages();   
        }

        #endregion View Event Handlers

        #region Action Event Handlers

        /// <summary>
        /// Manage the X1 site.
        /// </summary>
        /// <param name="sender">the object invoking this method.</param>
        /// <param name="e">event parameters.</param>
        private void ManageX1Site(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();

            // The using block disposes the dialog host once the modal dialog has closed.
            using (var dialogHost = new MMCDialogHost<ManageX1SiteDialog, ManageX1SiteDialogViewModel>())
            {
                // Title and store are given to the view model before PopulateDialog runs.
                dialogHost.ViewModel.WindowTitle = Resources.StoresFormView_ManageX1Site_DialogTitle;
                dialogHost.ViewModel.SetStore(StoreSummary);
                dialogHost.ViewModel.PopulateDialog();
                DialogResult result = SnapIn.Console.ShowDialog(dialogHost);
                // Only an OK result reloads the controller's store list; any other result leaves
                // it as it was.
                if (result == DialogResult.OK)
                {
                    StoresController.RefreshStoreList();
                }
            }
        }

        private void ManageDeliveryControllers(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();

            using (var dialogHost = new MMCDialogHost<ManageDeliveryControllersDialog, ManageDeliveryControllersDialogViewModel>())
            {
                dialogHost.ViewModel.SetStore(StoreSummary);
                // The title resource is formatted with the store's friendly name, after the store
                // has been set on the view model.
                dialogHost.ViewModel.WindowTitle = string.Format(CultureInfo.CurrentCulture, Resources.ManageDeliveryControllersDialog_Title, StoreSummary.IISSiteDetails.FriendlyName);
                SnapIn.Console.ShowDialog(dialogHost);
            }
        }

        private void ManageAuthenticationMethods(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();

            using (var dialogHost = new MMCDialogHost<ManageAuthenticationMethodsDialog, ManageAuthenticationMethodsDialogViewModel>())
            {
                // The dialog gets the store together with the current list of authentication
                // extensions.
                dialogHost.ViewModel.InitializeViewModel(StoreSummary, AuthenticationExtensions);
                SnapIn.Console.ShowDialog(dialogHost);
            }
        }

        private void ConfigureReceiverForWeb(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();

            // Without a StoresNode scope node no dialog is shown.
            if (this.StoresNode == null)
            {
                return;
            }

            // Passing true shows the dialog through the console's ShowDialog, the path used for
            // action-pane and menu requests.
            InvokeConfigureReceiverDialog(true);
        }

        /// <summary>
        /// Shared by two callers. ConfigureReceiverForWeb passes true and the dialog goes through
        /// SnapIn.Console. OnRequestAction passes false and the dialog host shows itself against
        /// the snap-in.
        /// </summary>
        private void InvokeConfigureReceiverDialog(bool isInvokedByActionItem)
        {
            using (var dialogHost = new MMCDialogHost<ConfigureReceiverWebDialog, ConfigureReceiverWebDialogViewModel>())
            {
                dialogHost.ViewModel.InitializeViewModel(StoreSummary);
                // The dialog works as a close-only window: Cancel is collapsed and the OK button
                // carries the common Close text.
                dialogHost.ViewModel.CancelButtonVisibility = Visibility.Collapsed;
                dialogHost.ViewModel.OkText = Console.CommonControls.Properties.Resources.Button_Close;

                if (isInvokedByActionItem)
                {
                    this.SnapIn.Console.ShowDialog(dialogHost);
                }
                else
                {
                    dialogHost.ShowDialog(this.SnapIn);
                }
            }
        }

        private void ConfigureLegacySupport(object sender, SyncActionEventArgs args)
        {
            this.EnsureThereIsASelectedStore();

            using (var dialogHost = new MMCDialogHost<EnableLegacySupportControl, EnableLegacySupportDialogViewModel>())
            {
                var viewModel = dialogHost.ViewModel;

                viewModel.WindowTitle = Resources.EnableLegacySupport_Title;
                // The view model receives every known store summary along with the selected one.
                viewModel.Initialize(StoresController.AllStoreSummaries, StoreSummary);

                SnapIn.Console.ShowDialog(dialogHost);
            }
        }

        private void ConfigureStoreOptions(object sender, SyncActionEventArgs args)
        {
            this.EnsureThereIsASelectedStore();

            // The resolved property dialog controller is disposed when the dialog closes.
            using (var propertyController = IoC.Resolve<PropertyDialogController>())
            {
                var pages = new List<WizardPageBase>();

                // Pages appear in a fixed order: user subscriptions (not for anonymous stores),
                // then Kerberos delegation (only on a domain-joined host), then the three pages
                // every store gets. Example: an anonymous store on a domain-joined host shows four
                // pages, and so does a non-anonymous store on a host that is not domain-joined.
                if (!StoreSummary.IsAnonymous)
                {
                    var userSubscriptionsViewModel = new ConfigureUserSubscriptionsViewModel();
                    userSubscriptionsViewModel.SetStore(StoreSummary);
                    pages.Add(new ConfigureUserSubscriptionsPage(userSubscriptionsViewModel));
                }

                // Only a true value adds the Kerberos delegation page.
                if (AdminConsoleSnapIn.IsDomainJoinedHost == true)
                {
                    var delegationViewModel = new ConfigureKerberosDelegationViewModel();
                    delegationViewModel.SetStore(StoreSummary);
                    pages.Add(new ConfigureKerberosDelegationPage(delegationViewModel));
                }

                var hdxViewModel = new OptimalHDXViewModel();
                hdxViewModel.SetStore(StoreSummary);
                pages.Add(new OptimalHDXPage(hdxViewModel));

                var advertiseStoreViewModel = new ConfigureAdvertiseStoreViewModel();
                advertiseStoreViewModel.SetStore(StoreSummary);
                pages.Add(new ConfigureAdvertiseStorePage(advertiseStoreViewModel));

                // The store object from the business logic is handed to the advanced settings page
                // together with the summary, so that page can work with both.
                var storeService = StoresBL.GetStoreObject(StoreSummary.IISSiteDetails);
                var advancedSettingsViewModel = new AdvancedStoreSettingsViewModel();
                advancedSettingsViewModel.SetStore(StoreSummary);
                advancedSettingsViewModel.SetStoreModel(storeService);
                pages.Add(new AdvancedStoreSettingsPage(advancedSettingsViewModel));

                propertyController.Pages.AddRange(pages);
                // The title is the resource string filled in with the store's friendly name.
                var result = propertyController.ShowPropertyPage(
                    this.PluggableScopeNode.ScopeNode as StoresNode,
                    string.Format(CultureInfo.CurrentCulture, Resources.ConfigureStoreOptions_PropertyDialog_Title, StoreSummary.IISSiteDetails.FriendlyName));

                // Only OK publishes the change. That runs OnStoreConfigurationChanged here and in
                // any other subscriber, rebuilding actions and status.
                if (result == DialogResult.OK)
                {
                    this.EventAggregator.GetEvent<StoreConfigurationChangedEvent>().Publish(this.StoreSummary);
                }
            }
        }

        private void ConfigureRemoteAccess(object sender, SyncActionEventArgs args)
        {
            this.EnsureThereIsASelectedStore();

            Logger.TraceInfo("StoresViewExtension.ConfigureRemoteAccess: {0}", StoreSummary.IISSiteDetails.FriendlyName);

            using (var dialogHost = new MMCDialogHost<EnableRemoteAccessDialog, EnableRemoteAccessDialogViewModel>())
            {
                // The window title carries the store's friendly name, and the OK button uses the
                // remote-access OK text.
                dialogHost.ViewModel.WindowTitle = string.Format(CultureInfo.CurrentCulture, Resources.RemoteAccess_EnableRemoteAccess, this.StoreSummary.IISSiteDetails.FriendlyName);
                dialogHost.ViewModel.OkText = Resources.StoreConfigRemoteAccessController_OK;
                dialogHost.ViewModel.SetStore(StoreSummary);
                // Called on the remote access view model before the dialog is shown.
                dialogHost.ViewModel.RemoteAccessViewModel.SelectStoreGateways();

                // Shown through ScopeNode.SnapIn. Only an OK result raises the gateway association
                // change event from the remote access view model.
                if (this.ScopeNode.SnapIn.Console.ShowDialog(dialogHost) == DialogResult.OK)
                {
                    dialogHost.ViewModel.RemoteAccessViewModel.RaiseGatewaysAssociationChangedEvent();
                }
            }
        }

        private void RemoveStore(object sender, SyncActionEventArgs e)
        {
            EnsureThereIsASelectedStore();

            // The store's friendly name is formatted into the text passed as the first argument of
            // the warning box.
            string message = string.Format(CultureInfo.CurrentCulture, Resources.RemoveStore_WarningDialog_Title, StoreSummary.IISSiteDetails.FriendlyName);

            var messageBoxResult = this.MessageBoxProvider.Show(
                message,
                Resources.RemoveStore_WarningDialog_Message,
                Resources.RemoveStore_WarningDialog_WindowTitle,
                CustomMessageBoxButton.OKCancel,
                CustomMessageBoxIcon.Warning,
                this.SnapIn);

            // Any result other than OK leaves the store in place.
            if (messageBoxResult == CustomMessageBoxResult.OK)
            {
                string progress = string.Format(CultureInfo.CurrentCulture, Resources.StoresFormView_RemoveStore_Progress, this.StoreSummary.IISSiteDetails.FriendlyName);
                // Cleared first so that an error left from an earlier removal is not reported
                // again.
                this.removeStoreException = null;
                // OnRemoveStore runs under the progress bar, and the check below reads the field
                // once ShowProgressBar returns.
                this.MessageBoxProvider.ShowProgressBar(progress, this.SnapIn, this.OnRemoveStore);

                // The error is logged and shown here on the caller's side, after the progress bar,
                // using the resource error text.
                if (this.removeStoreException != null)
                {
                    string error = Resources.StoresFormView_RemoveStore_Error;
                    Logger.LogException(this.removeStoreException, error);
                    this.MessageBoxProvider.ShowError(error, this.removeStoreException, this.SnapIn);
                }
            }
        }

        private void OnRemoveStore()
        {
            try
            {
                // The service is removed first and only then is the store dropped from the
                // controller's list. If removal throws, the list keeps the store.
                this.StoresBL.RemoveService(this.StoreSummary.IISSiteDetails);
                StoresController.RemoveStore(this.StoreSummary);
            }
            catch (Exception ex)
            {
                // Stored rather than rethrown, so RemoveStore can log and display the failure
                // after the progress bar.
                this.removeStoreException = ex;
            }
        }

        /// <summary>
        /// Export remote access provisioning file.
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="args">Event parameters.</param>
        private void ExportProvisioningFile(object sender, SyncActionEventArgs args)
        {
            this.EnsureThereIsASelectedStore();

            // The export is handed to RemoteAccessController with the selected store and the
            // StoresNode's snap-in.
            RemoteAccessController.OpenExportProvisioningFile(this.StoreSummary, this.StoresNode.SnapIn);
        }

        #endregion Action Event Handlers

        /// <summary>
        /// Check that we have a currently selected store.
        /// </summary>
        private void EnsureThereIsASelectedStore()
        {
        }

        /// <summary>
        /// Set status messages for the current store. 
        /// </summary>
        private void SetStatusMessages()
        {
            // A soft cast, unlike StoreSummary, so a null or different Context returns without
            // doing anything.
            StoreSiteSummary storeSummary = this.Context as StoreSiteSummary;
            if (storeSummary == null)
            {
                return;
            }

            // Messages are collected in this order: the store's own, then authentication, then
            // each web receiver site, then the advice about separately configured methods, then
            // the extensions' messages.
            storeSummary.SetStatusMessages();
            if (storeSummary.AuthSummary != null)
            {
                storeSummary.AuthSummary.SetStatusMessages();
                // The authentication summary sets its own messages first, and they are then
                // appended after the store's.
                storeSummary.StatusMessages.AddRange(storeSummary.AuthSummary.StatusMessages);
            }

            // Sites are visited in descending virtual path order; for example "/b/web" is handled
            // before "/a/web", and each site's messages are appended in that order.
            var orderedList = storeSummary.WebReceiverSummaries.OrderByDescending(it => it.IISSiteDetails.VirtualPath);
            foreach (WebReceiverSiteSummary summary in orderedList)
            {
                summary.SetStatusMessages();
                storeSummary.StatusMessages.AddRange(summary.StatusMessages);
            }

            // The advice appears only for a non-anonymous store that has an authentication summary
            // and at least one web receiver site.
            if (!storeSummary.IsAnonymous && storeSummary.AuthSummary != null && storeSummary.WebReceiverSummaries.Count > 0)
            {
                // First keep the protocols valid for web receiver. Of those, only enabled
                // protocols that are configured independently for web receiver count.
                List<AuthenticationProtocol> protocolsForWebReceiver = storeSummary.AuthSummary.Protocols.Where(protocol => WebReceiversController.IsValidForWebReceiver(protocol)).ToList();

                List<AuthenticationProtocol> enabledProtocols = new List<AuthenticationProtocol>();
                foreach (AuthenticationProtocol protocol in protocolsForWebReceiver)
                {
                    if (protocol.Enabled && WebReceiversController.IsConfiguredIndependentlyForWebReceiver(protocol))
                    {
                        enabledProtocols.Add(protocol);
                    }
                }

                // One such protocol produces the singular message with its display name.
                if (enabledProtocols.Count() == 1)
                {
                    storeSummary.StatusMessages.Add(new StatusMessage
                    {
                        StatusType = StatusType.Information,
                        Text = string.Format(CultureInfo.CurrentCulture, Resources.StatusMessage_WebReceiver_ConfigureAuthMethodSeparately, enabledProtocols[0].DisplayName)
                    });
                }
                else if (enabledProtocols.Count() > 1)
                {
                    // With several protocols, the last name is held apart and the others are
                    // folded pairwise through the list format resource. Example: for A, B and C, A
                    // and B are joined by the format and the result sits before C in the plural
                    // message. For just A and B, Aggregate returns "A" unchanged.
                    string lastMethod = enabledProtocols[enabledProtocols.Count - 1].DisplayName;
                    List<string> listFormatedMethods = enabledProtocols.GetRange(0, enabledProtocols.Count - 1).Select(p => p.DisplayName).ToList();
                    string formattedMethods = listFormatedMethods.Aggregate((a, b) => string.Format(CultureInfo.CurrentCulture, Resources.WebReceiverSite_AuthenticationMethodsListFormat, a, b));

                    storeSummary.StatusMessages.Add(new StatusMessage
                    {
                        StatusType = StatusType.Information,
                        Text = string.Format(CultureInfo.CurrentCulture, Resources.StatusMessage_WebReceiver_ConfigureAuthMethodsSeparately, formattedMethods, lastMethod)
                    });
                }
            }

            foreach (AdminConsoleExtensionBase ext in Extensions)
            {
                // Authentication extensions are skipped when the store has no authentication
                // summary; OnStoreSelectedChanged gave them no new summary in that case.
                if (ext is AuthenticationExtensionBase && storeSummary.AuthSummary == null)
                {
                    continue;
                }

                IList<StatusMessage> statusMessages = ext.GetStatusMessages();
                // Null or empty results add nothing to the store's list.
                if (statusMessages != null && statusMessages.Count > 0)
                {
                    storeSummary.StatusMessages.AddRange(statusMessages);
                }
            }
        }

        /// <summary>
        /// Requests can come from elsewhere in the console. Only those AdminConsoleServices marks
        /// as receiver-for-web are handled, and within those only the two Ids below; any other Id
        /// does nothing.
        /// </summary>
        private void OnRequestAction(RequestActionEventArgs args)
        {
            Logger.TraceInfo("StoresFormView.OnRequestAction: {0} - {1}", args.ServiceName, args.ActionId);
            if (AdminConsoleServices.IsForReceiverForWeb(args))
            {
                string actionId = args.ActionId;

                switch (actionId)
                {
                    case "ManageAuthenticationMethods":
                        {
                            this.EditWebReceiverSiteAuthMethods(args);
                            break;
                        }

                    case "ConfigureReceiverForWeb":
                        {
                            // Passing false makes the dialog host show itself against the snap-in
                            // instead of going through the console.
                            this.InvokeConfigureReceiverDialog(false);
                            break;
                        }
                }
            }
        }

        private void EditWebReceiverSiteAuthMethods(RequestActionEventArgs args)
        {
            // The payload must be a WebReceiverSiteSummary; null or any other type returns
            // quietly.
            WebReceiverSiteSummary webReceiverSiteSummary = args.Payload as WebReceiverSiteSummary;
            if (webReceiverSiteSummary == null)
            {
                return;
            }

            // Opens the web receiver site editor on the page named
            // "WebReceiverAuthenticationMethodsPage", passing the current store taken by soft cast
            // from Context.
            WebReceiversController.EditWebReceiverSite(this.PluggableScopeNode.ScopeNode as StoresNode, this.Context as StoreSiteSummary, webReceiverSiteSummary, "WebReceiverAuthenticationMethodsPage");
        }
    }
}
