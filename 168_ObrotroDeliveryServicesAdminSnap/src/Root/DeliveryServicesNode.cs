namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows.Forms;

    using Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Presentation;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.WPFUtils;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.Exceptions;

    using Microsoft.ManagementConsole;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// The root node of the Delivery Services Management Console.
    /// </summary>
    [NodeType("{9707B703-C350-4F2D-B7E0-CC93D9D3AB74}")]
    public class DeliveryServicesNode : ScopeNodeBase
    {
        /// <summary>
        /// The operation mode.
        /// </summary>
        private OperationMode mode;

        /// <summary>
        /// The plugin collection in loading order.
        /// </summary>
        private readonly List<IPluggableScopeNodeFramework> orderedPluginNodes = new List<IPluggableScopeNodeFramework>();

        /// <summary>
        /// Initialises a new instance of the Delivery Services Management Console <see cref="DeliveryServicesNode"/> class.
        /// </summary>
        public DeliveryServicesNode()
            : base(true)
        {
            Logger.TraceInfo("DeliveryServicesNode constructor");

            SetupIcon();

            this.DisplayName = Obrotro.DeliveryServices.Admin.SnapIn.Properties.Resources.RootNode_DisplayName;

            if (!IsUserAdministrator())
            {
                // A non-administrator gets only the error view. No verbs, events or plugins are
                // set up.
                ShowYouMustBeAdminError();
            }
            else
            {                
                // Initialisation happens only for administrators. ReloadPluginsImpl repeats it
                // later without checking this again.
                this.InitializeNode();
            }
        }

        private void InitializeNode()
        {
            Logger.TraceInfo("DeliveryServicesNode.InitializeNode");

            this.EnabledStandardVerbs = StandardVerbs.Refresh;
            this.ViewDescriptions.Clear();

            this.AttachTypedFormViewDescription<MMCViewHost<DeliveryServicesWelcomeScreen>, DeliveryServicesFormView>(Obrotro.DeliveryServices.Admin.SnapIn.Properties.Resources.DeliveryServicesNode_DeliveryServicesNode_Delivery_Services_Node);

            var usePowerShell = this.SnapIn.GetCanUsePowerShell();
            var consoleEnabled = this.SnapIn.GetIsEnabled();
            if (usePowerShell)
            {
                this.FrameworkBL = IoC.Resolve<IFrameworkBL>();
                // The mode is read from the back end only when PowerShell can be used. Otherwise
                // the field keeps whatever value it already held.
                this.mode = this.FrameworkBL.GetAdminConsoleOperationMode();
            }

            // setup event aggregator
            this.EventAggregator = IoC.Resolve<IEventAggregator>();
            this.EventAggregator.GetEvent<PluginPropertyChangedEvent>().Subscribe(this.OnPluginPropertyChanged);

            // If we're in PowerShell logging mode and the console is enabled then we're in setup mode - lock down UI until back-end confirms that we're good to go
            if (this.mode == OperationMode.PowerShellLogging && consoleEnabled)
            {
                // OnSetupComplete is subscribed only in PowerShellLogging mode with the console
                // enabled. The handler throws if it is ever invoked in any other mode.
                this.EventAggregator.GetEvent<SetupCompleteEvent>().Subscribe(this.OnSetupComplete);                
            }

            // clear the console when loading plugins
            IoC.Resolve<INavigator>().Clear();

            // The actions are reset on every initialisation, because InitializeNode runs again on
            // each reload.
            this.SetActions(null);            

            // we only want to attach child nodes if the console is enabled
            if (consoleEnabled)
            {
                try
                {
                    // Child nodes are attached only while the console is enabled, so a disabled
                    // console shows just this root.
                    this.SetupChildren();
                }
                catch (PowerShellModuleException ex)
                {
                    Logger.TraceError("[DeliveryServicesNode::InitializeNode] Exception setting up root node {0}", ex.InnerException);

                    // we're in logging mode, the Setup Complete event wouldn't be raised so disconnect it now
                    if (this.mode == OperationMode.PowerShellLogging)
                    {
                        // The subscription is removed only in logging mode, matching the condition
                        // under which it was added.
                        this.EventAggregator.GetEvent<SetupCompleteEvent>().Unsubscribe(this.OnSetupComplete);    
                    }

                    // On a module failure the node is left with no children or plugins before the
                    // console is disabled.
                    this.Children.Clear();
                    this.orderedPluginNodes.Clear();

                    ((AdminConsoleSnapIn)this.SnapIn).DisableConsoleDueToPowerShellModule(ex);
                }
            }
        }

        /// <summary>
        /// Gets or sets the view associated with this node.
        /// </summary>
        internal FormView View { get; set; }

        /// <summary>
        /// Gets the framework business logic PowerShell command runner. Used to communicate with the PowerShell module.
        /// </summary>
        public IFrameworkBL FrameworkBL { get; private set; }

        /// <summary>
        /// Gets the name event aggregator.
        /// Components can use this event aggregator to publish and subscribe to named events.
        /// </summary>
        public IEventAggregator EventAggregator { get; private set; }

        /// <summary>
        /// Gets the collection of successfully loaded plugin trees.
        /// </summary>
        public IEnumerable<IPluggableScopeNodeFramework> Plugins
        {
            get 
            { 
                // The ReadOnlyCollection wraps the live list rather than a copy. Later changes,
                // including the background flattening, show through it.
                return new ReadOnlyCollection<IPluggableScopeNodeFramework>(this.orderedPluginNodes); 
            }
        }

        /// <summary>
        /// The show you must be admin error message.
        /// </summary>
        private void ShowYouMustBeAdminError()
        {
            Logger.TraceError("Snap-in run by non-admin.");

            var youMustBeAdmin = new MessageViewDescription(
                Obrotro.DeliveryServices.Admin.SnapIn.Properties.Resources.DeliveryServicesNode_ShowYouMustBeAdminError_Obrotro_Delivery_Services_Management, 
                Obrotro.DeliveryServices.Admin.SnapIn.Properties.Resources.DeliveryServicesNode_ShowYouMustBeAdminError_You_must_be_an_Administrator, 
                MessageViewIcon.Error)
                            {
                                DisplayName = Properties.Resources.DeliveryServicesNode_DeliveryServicesNode_Delivery_Services_Node 
                            };

            this.ViewDescriptions.Add(youMustBeAdmin);
        }

        /// <summary>
        /// Determines whether or not the user is an Administrator.
        /// </summary>
        /// <returns>True (if the Window's Principal indicates the Administrator role) else false.</returns>
        private static bool IsUserAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();

            // A null identity is treated as a non-administrator.
            if (identity == null)
            {
                return false;
            }

            var principal = new WindowsPrincipal(identity);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// The setup icon.
        /// </summary>
        private void SetupIcon()
        {
            const string UriPath = "pack://application:,,,/Obrotro.DeliveryServices.Admin.SnapIn;Component/Images/DesktopApps_16x16.png";

            var bitmap = ImageUtils.GetBitmapFromPackUri(UriPath);
            // The strip's index is used for both the normal and the selected icon.
            var index = this.SnapIn.SmallImages.AddStrip(bitmap);

            this.ImageIndex = index;
            this.SelectedImageIndex = index;

            const string LargeUriPath = "pack://application:,,,/Obrotro.DeliveryServices.Admin.SnapIn;Component/Images/DesktopApps_32x32.png";
            var largeBitmap = ImageUtils.GetBitmapFromPackUri(LargeUriPath);
            // The index of the large image is not stored; the node sets only the small image
            // indices.
            this.SnapIn.LargeImages.AddStrip(largeBitmap);
        }

        /// <summary>
        /// Gets or sets the operation mode.
        /// </summary>
        internal OperationMode Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                // Assigning the current mode is a no-op, so it triggers no reload and no
                // ConsolePropertyChangedEvent.
                if (this.mode != value)
                {
                    this.mode = value;
                    // The new mode is persisted through the back end before reloading.
                    // ReloadPlugins re-runs InitializeNode, which reads the mode back from the
                    // back end.
                    this.FrameworkBL.SetAdminConsoleOperationMode(this.mode);

                    Logger.TraceInfo(string.Format("DeliveryServicesNode.Mode: Calling ReloadPlugins for new Admin Console mode: {0}", this.Mode));
                    this.ReloadPlugins();

                    Logger.TraceInfo("DeliveryServicesNode.Mode set to {0}", this.mode);
                    // The event is published only after the reload, so subscribers see plugins
                    // that match the new mode.
                    this.EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Publish(new ConsolePropertyChangedEventArgs(ConsoleProperty.Mode, this.mode));
                }
            }
        }

        /// <summary>
        /// Reloads the plugin collection for the current operation moode.
        /// </summary>
        internal void ReloadPlugins()
        {    
            Action<ScopeNode> action = this.ReloadPluginsImpl;
            // BeginInvoke followed at once by EndInvoke runs ReloadPluginsImpl on the snap-in's
            // thread and blocks the caller until it finishes. Callers therefore see the reload as
            // synchronous.
            IAsyncResult result = this.SnapIn.BeginInvoke(action, this);
            this.SnapIn.EndInvoke(result);
        }

        /// <summary>
        /// Setup the children based on the current operation mode.
        /// </summary>
        private void SetupChildren()
        {
            // reset state
            this.Children.Clear();
            this.orderedPluginNodes.Clear();

            // ask the plugin discovery service for us all of the plugins associated with this parent tree.
            var pluginDiscovery = IoC.Resolve<IPluginDiscovery>();
            // Only plugins registered under the "Root" parent are discovered for this node.
            this.orderedPluginNodes.AddRange(pluginDiscovery.DiscoverPlugins(this.Mode, "Root"));

            if (this.orderedPluginNodes.Count == 0)
            {                
                // No plugins for this mode means the console falls back to Full. The Mode setter
                // persists that mode and reloads, which runs SetupChildren again in Full mode. If
                // Full also yields no plugins, the setter sees an unchanged value and does
                // nothing, so the cycle stops there.
                this.Mode = OperationMode.Full;
                return;
            }

            Logger.TraceInfo("DeliveryServicesNode.SetupChildren: Mode={0}; Plugins to load={1}", this.Mode, this.orderedPluginNodes.Count);

            foreach (var plugin in this.orderedPluginNodes)
            {
                // add each of the hard-coded plugin to our children.
                Logger.TraceInfo("Loading plugin {0}...", plugin.PluginName);

                // Plugin scope nodes are added to the tree only in Full mode. In other modes each
                // plugin is still initialised for that mode but stays out of the tree.
                if (this.Mode == OperationMode.Full)
                {
                    this.Children.Add(plugin.ScopeNode);
                }

                plugin.InitializeScopeNode(this.Mode);
            }

            // on the background thread query the plugins for their data
            ThreadPool.QueueUserWorkItem(
                state =>
                    {
                        // This loop runs on a thread-pool thread, so plugin data is queried off
                        // the snap-in thread. The children were already attached above.
                        foreach (var plugin in this.orderedPluginNodes)
                        {
                            plugin.InitializeScopeNodeData();
                        }

                        // iterate the plugins and promote the children of the plugin to be first level children - "flatten the parent tree"
                        var orderedList = new List<IPluggableScopeNodeFramework>();
                        // This flattens the plugin list one level. Each plugin is followed by its
                        // own sub-plugins, so A(a1, a2), B becomes A, a1, a2, B. Only one level is
                        // taken, so sub-plugins of a1 are not added.
                        foreach (var plugin in this.orderedPluginNodes)
                        {
                            orderedList.Add(plugin);
                            orderedList.AddRange(plugin.Plugins);
                        }

                        // The list's contents are replaced, not the list object. The view returned
                        // by Plugins wraps this same list, so it shows the flattened order once
                        // this completes.
                        this.orderedPluginNodes.Clear();
                        this.orderedPluginNodes.AddRange(orderedList);
                    });
        }

        protected override void OnRefresh(AsyncStatus status)
        {
            Logger.TraceInfo("DeliveryServicesNode.OnRefresh");

            // A console that is disabled gets its enabled state re-evaluated on refresh. If that
            // enables it, the plugins are loaded for the first time instead of being refreshed.
            if (!this.SnapIn.GetIsEnabled())
            {
                ((AdminConsoleSnapIn)this.SnapIn).SetConsoleEnabledState();

                // We need to handle the situation where the snapin is not enabled (plugins not loaded), but we were able to 
                //  fix up the configuration so that the snapin should be enabled.
                if (this.SnapIn.GetIsEnabled())
                {
                    this.ReloadPlugins();
                    // The early return skips the per-plugin refresh, since the plugins were just
                    // reloaded.
                    base.OnRefresh(status);
                    return;
                }
            }
            
            base.OnRefresh(status);
            foreach (var plugin in this.orderedPluginNodes)
            {
                // The refresh covers the flattened list, so sub-plugins promoted to the first
                // level are refreshed as well.
                plugin.OnRefresh(status);
            }
        }

        /// <summary>
        /// The check configuration status.
        /// </summary>
        internal void CheckConfigurationStatus()
        {
            Logger.TraceInfo("[DeliveryServicesNode::CheckConfigurationStatus] Mode={0}", this.Mode);

            if (this.SnapIn.GetCanUsePowerShell())
            {
                // In Full, FirstTimeUse and Disabled modes the site configuration is not queried.
                // The only step taken is re-enabling a disabled console that is in Full mode.
                if (this.Mode == OperationMode.Full || this.Mode == OperationMode.FirstUse || this.Mode == OperationMode.Disabled)
                {
                    if (this.Mode == OperationMode.Full && !this.SnapIn.GetIsEnabled())
                    {
                        this.SnapIn.SetIsEnabled(true);               
                    }

                    return;
                }
                
                var utilBL = IoC.Resolve<IUtilitiesBL>();
                var isConfigured = utilBL.IsSiteConfigured();
                
                Logger.TraceInfo("DeliveryServicesNode.CheckConfigurationStatus: isConfigured={0}", isConfigured);
                // When the site is not configured, the mode stays as it is and no event is raised.
                if (!isConfigured)
                {
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;

                Logger.TraceInfo("DeliveryServicesNode.CheckConfigurationStatus: Raise the Setup Complete event.");

                // SetupCompleteEvent is published on the snap-in's thread through
                // BeginInvoke/EndInvoke, and this method waits for the handlers. The wait cursor
                // covers that time.
                Action<object> action = _ =>
                    {
                        // ConfigurationCompleted takes the OnSetupComplete path that shows a
                        // progress bar and then enables the console in Full mode.
                        SetupCompleteEventArgs args = new SetupCompleteEventArgs("FirstTimeConfiguration", SetupCompletedState.ConfigurationCompleted);
                        this.EventAggregator.GetEvent<SetupCompleteEvent>().Publish(args);
                    };

                IAsyncResult result = this.SnapIn.BeginInvoke(action, this);
                this.SnapIn.EndInvoke(result);

                Logger.TraceInfo("DeliveryServicesNode.CheckConfigurationStatus: Setup Completed.");

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles PluginPropertyChanged events from the event aggregator.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void OnPluginPropertyChanged(PluginPropertyChangedEventArgs eventArgs)
        {
            Logger.TraceInfo(string.Format("Handling PluginPropertyChangedEvent: Plugin {0}; Property {1}; New value {2}", eventArgs.PluginName, eventArgs.PropertyName, eventArgs.NewValue));

            if (eventArgs.PropertyName == "Mode")
            {
                // Enum.Parse throws if the reported value is not an OperationMode name.
                var newModeIfConfigured = (OperationMode)Enum.Parse(typeof(OperationMode), eventArgs.NewValue.ToString());
                this.OnPluginModeChanged(newModeIfConfigured);
            }
        }

        /// <summary>
        /// Tries to move the admin console to full mode if all plugins confirm that the site is configured.
        /// </summary>
        /// <param name="newMode">The new mode.</param>
        private void OnPluginModeChanged(OperationMode newMode)
        {
            Logger.TraceInfo("DeliveryServicesNode.OnPluginModeChanged: {0} ({1})", newMode, this.Mode);

            // Once the console is Full, plugin mode reports are ignored.
            if (this.Mode == OperationMode.Full)
            {
                Logger.TraceInfo("DeliveryServicesNode.OnPluginModeChanged: Admin Console is already in Full mode.");
                return;
            }

            if (newMode == OperationMode.Full)
            {
                // All returns true on an empty plugin set, so with no plugins any plugin report of
                // Full moves the console to Full.
                var isFullMode = this.Plugins.All(plugin => plugin.Mode == OperationMode.Full);
                if (isFullMode)
                {
                    this.EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Publish(true);
                    // After the welcome screen is told it is loading, there is a 50 ms pause
                    // before the mode switch starts the reload.
                    Thread.Sleep(50);

                    this.Mode = OperationMode.Full;
                }
            }
        }
        
        /// <summary>
        /// Handles the <see cref="SetupCompleteEvent"/> from the event aggregator.
        /// If called from the dialog box the admin console will be bought into full mode;
        /// if called from the snap-ins back-end, then the Admin Console will be bought into either FullMode or in the case of errors FirstTimeUse mode
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void OnSetupComplete(SetupCompleteEventArgs eventArgs)
        {
            // This mode check comes before the null check, so a wrong mode throws even when the
            // arguments are null.
            if (this.Mode != OperationMode.PowerShellLogging)
            {
                throw new InvalidOperationException(string.Format(Properties.Resources.DeliveryServicesNode_Error_Unexpected_Setup_Complete_Event_Received, this.Mode));
            }

            if (eventArgs == null)
            {
                throw new ArgumentNullException("eventArgs");
            }

            Logger.TraceInfo("DeliveryServicesNode.OnSetupComplete: Start {0}", eventArgs.CompletedState);

            // The FirstTimeConfiguration state runs directly; every other state runs under a
            // "Please Wait" progress bar.
            if (eventArgs.CompletedState == SetupCompletedState.FirstTimeConfiguration)
            {
                Logger.TraceInfo("DeliveryServicesNode.OnSetupComplete: First-time use.");
                this.OnSetpCompleteImpl(eventArgs);
            }
            else
            {
                Logger.TraceInfo("DeliveryServicesNode.OnSetupComplete: Configuration completed.");
                var messageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
                messageBoxProvider.ShowProgressBar(
                    Obrotro.DeliveryServices.Admin.SnapIn.Properties.Resources.PleaseWait, 
                    this.SnapIn, 
                    () =>
                    {
                        this.OnSetpCompleteImpl(eventArgs);
                    });
            }

            Logger.TraceInfo("DeliveryServicesNode.OnSetupComplete: End");
        }

        /// <summary>
        /// Implementation to handle the setup complete event.
        /// </summary>
        /// <param name="eventArgs">The event args.</param>
        private void OnSetpCompleteImpl(SetupCompleteEventArgs eventArgs)
        {
            // Any other state leaves both the mode and the enabled flag unchanged.
            if (eventArgs.CompletedState == SetupCompletedState.FirstTimeConfiguration)
            {
                // Switch to full mode because the initial configuration has been done by the Admin Console out of band of the Back-end
                this.Mode = OperationMode.Full;
            }
            else if (eventArgs.CompletedState == SetupCompletedState.ProvisioningFailure)
            {
                // errors occured identifying the state of the site - disable the console; a multi-tenant deployment opens in first time use mode.
                if (this.SnapIn.GetCanUsePowerShell())
                {
                    // Only a multi-tenant deployment changes mode after a provisioning failure.
                    // Otherwise the console stays disabled in its current mode.
                    this.SnapIn.SetIsEnabled(false);
                    this.FrameworkBL = IoC.Resolve<IFrameworkBL>();
                    // A fresh IFrameworkBL is resolved here, so the query goes through the current
                    // IoC registration.
                    if (this.FrameworkBL.GetIsMultiTenantDeployment())
                    {
                        this.Mode = OperationMode.FirstUse; 
                    }
                }
            }
            else if (eventArgs.CompletedState == SetupCompletedState.ProvisioningCompleted || eventArgs.CompletedState == SetupCompletedState.ConfigurationCompleted)
            {
                // The site has been configured successfully. The Back-end has either configured it or the Back-end detected the site was configured.
                this.SnapIn.SetIsEnabled(true);
                // The console is enabled before the mode change, because the reload triggered by
                // the setter attaches children only while the console is enabled.
                this.Mode = OperationMode.Full;
            }
        }

        /// <summary>
        /// Thread safe method to handle reloading the plugins
        /// </summary>
        /// <param name="node">The root node</param>
        private void ReloadPluginsImpl(ScopeNode node)
        {
            AdminConsoleSnapIn snapin = (AdminConsoleSnapIn) this.SnapIn;
            
            // The custom data is captured before IoC is re-initialised and the node rebuilt, so
            // the state can be carried across the reload.
            byte[] customData = snapin.CustomDataService.CreateCustomData();

            ((AdminConsoleSnapIn)this.SnapIn).InitializeIoC();

            this.InitializeNode();

            if (this.SnapIn.GetIsEnabled() && this.SnapIn.GetCanUsePowerShell())
            {
                // The saved custom data is restored only when the console ended up enabled with
                // PowerShell available; otherwise it is discarded.
                snapin.CustomDataService.Initialize(customData);
            }

            // Re-select this node to refresh all custom views.
            if (this.View != null)
            {
                // Re-selecting the node makes the attached view rebuild against the reloaded
                // children.
                this.View.SelectScopeNode(this);
            }
        }
    }
}
