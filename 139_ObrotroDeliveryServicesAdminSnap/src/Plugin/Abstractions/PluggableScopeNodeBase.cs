/*
 * Scope node for an admin console plugin that can host nested child plugins and extensions.
 * InitializeScopeNode must run before InitializeScopeNodeData. The first sets the mode, discovers
 * children in Full mode and adds their nodes, then initializes this node, its extensions and its
 * children. The second loads data in the same order and then subscribes to refresh requests.
 * Setting Context rebuilds the actions pane from the node's own actions and the extension actions,
 * and gathers extension grid columns. A change in the effective mode is published through the
 * event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DialogResult = System.Windows.Forms.DialogResult;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    public class PluggableScopeNodeBase : ScopeNodeBase, IPluggableScopeNode
    {
        /// <summary>
        /// This class never adds to this list itself. Entries come through the Extensions property,
        /// which hands out this same list.
        /// </summary>
        private readonly List<AdminConsoleExtensionBase> extensions;
        /// <summary>
        /// Direct child plugins in discovery order. Cleared and refilled only when
        /// InitializeScopeNode runs in Full mode.
        /// </summary>
        private readonly List<IPluggableScopeNodeFramework> orderedPlugins;
        private object contextObject;
        private string pluginName;
        private OperationMode mode;

        protected PluggableScopeNodeBase() : base(true)
        {
            EventAggregator = IoC.Resolve<IEventAggregator>();
            Navigator = IoC.Resolve<INavigator>();
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();

            orderedPlugins = new List<IPluggableScopeNodeFramework>();
            extensions = new List<AdminConsoleExtensionBase>();
        }

        public IEventAggregator EventAggregator { get; private set; }

        public INavigator Navigator { get; private set; }

        public IMessageBoxProvider MessageBoxProvider { get; private set; }

        public WizardControllerBase WizardController { get; set; }

        /// <summary>
        /// Builds a new list on each read. Each direct child is followed by that child's own
        /// Plugins. For example, children A (holding A1 and A2) and B give A, A1, A2, B.
        /// </summary>
        public IEnumerable<IPluggableScopeNodeFramework> Plugins
        {
            get
            {
                var allPlugins = new List<IPluggableScopeNodeFramework>();

                foreach (var plugin in orderedPlugins)
                {
                    allPlugins.Add(plugin);
                    allPlugins.AddRange(plugin.Plugins);
                }

                return allPlugins;
            }
        }

        /// <summary>
        /// Runs the console's base refresh first, then the virtual Refresh hook where subclasses
        /// reload their data.
        /// </summary>
        protected override void OnRefresh(AsyncStatus status)
        {
            Logger.TraceInfo("PluggableScopeNodeBase.OnRefresh: {0}", pluginName);
            base.OnRefresh(status);
            Refresh(status);
        }

        /// <summary>
        /// Without a WizardController this returns Cancel, so callers handle it as a dismissed
        /// wizard.
        /// </summary>
        public DialogResult ShowWizard(string caption)
        {
            if (WizardController != null)
            {
                return WizardController.ShowWizard(PluginName, this, caption);
            }

            return DialogResult.Cancel;
        }

        public object Context
        {
            get { return contextObject; }
            // Each assignment rebuilds actions and columns, even when the value is unchanged.
            set { SetContextObject(value); }
        }
        
        // Entry for the plugin to perform any initialization at scope node level
        public virtual void Initialize()
        {
        }
        
        // Entry for the plugin to perform any data initialization at scope node level
        public virtual void InitializeData()
        {
        }

        /// <summary>
        /// Hook that receives the columns gathered from extensions. It may receive an empty list.
        /// </summary>
        protected virtual void SetExtensionColumns(List<GridColumnViewModel> extensionColumns)
        {

        }

        /// <summary>
        /// The default null means extensions are never asked for columns.
        /// </summary>
        protected virtual GridColumnViewModel GetIdentityColumn()
        {
            return null;
        }

        public virtual void Refresh(AsyncStatus status)
        {
            
        }

        public virtual UserControl GetViewControl(FormView view, string requestingPluginName)
        {
            return null;
        }

        public virtual IList<ActionsPaneItemWrapper> GetActions()
        {
            return null;
        }

        /// <summary>
        /// Refreshes the ActionsPaneItems based on context and extensions.
        /// </summary>
        public void RefreshActions()
        {
            // Starts with the node's own actions (none if GetActions returns null), then adds one
            // pane action for each extension action. The two lists are merged through
            // AggregateActions, and the result replaces the node's actions.
            var pluginActions = new List<ActionsPaneItemWrapper>();

            var actions = GetActions();

            if (actions != null)
            {
                pluginActions.AddRange(actions);
            }

            var extensionActions = new List<ActionsPaneItemWrapper>();

            foreach (var extension in extensions)
            {
                IList<AdminConsoleExtensionActionBase> extensionActionBase = extension.GetExtensionActions();

                if ((extensionActionBase != null) && (extensionActionBase.Count > 0))
                {
                    foreach (var thisAction in extensionActionBase)
                    {
                        // Copies the action into a local so each handler captures its own action,
                        // not the loop variable.
                        AdminConsoleExtensionActionBase actionToExecute = thisAction;
                        // The handler ignores the event args and passes only the sender to
                        // Execute.
                        SyncAction.SyncActionEventHandler syncAction = (sender, args) => actionToExecute.Execute(sender);
                        var extensionAction = ScopeNodeActionHelper.CreateAction(
                            thisAction.Id,
                            thisAction.DisplayName,
                            "",
                            thisAction.InsertRelativeToId,
                            thisAction.InsertBefore,
                            null,
                            syncAction);

                        extensionActions.Add(extensionAction);
                    }
                }
            }

            IList<ActionsPaneItemWrapper> distinctActions = ScopeNodeActionHelper.AggregateActions(pluginActions, extensionActions);

            SetActions(distinctActions.Select(a => a.ActionsPaneItem).ToArray());
        }

        public virtual List<AdminConsoleExtensionBase> Extensions
        {
            get { return extensions; }
        }

        public string PluginName
        {
            get { return pluginName; }
            set
            {
                // The name can be set only once. A second assignment throws
                // InvalidOperationException, and a null or empty value throws
                // ArgumentOutOfRangeException.
                if (pluginName != null)
                {
                    throw new InvalidOperationException();
                }

                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                pluginName = value;
            }
        }

        public string PluginDescription { get; set; }

        public string PluginIconSource { get; set; }

        public ScopeNode ScopeNode
        {
            get { return this; }
        }

        public View View { get; set; }

        public OperationMode AdminConsoleMode { get; protected set; }

        public OperationMode Mode
        {
            get
            {
                return mode;
            }

            protected set
            {
                // The requested value is first clamped by the console mode. The change event fires
                // only when the effective mode actually differs.
                OperationMode safePluginMode = GetSafePluginMode(value);
                if (mode != safePluginMode)
                {
                    mode = safePluginMode;
                    RaiseModeChanged();
                }
            }
        }

        /// <summary>
        /// When the console runs in Full mode, any request becomes Full. In every other console
        /// mode the request is kept as given. For example, with AdminConsoleMode Full, setting Mode
        /// to another value leaves Mode at Full and raises no event.
        /// </summary>
        private OperationMode GetSafePluginMode(OperationMode requestedMode)
        {
            var safeMode = requestedMode;

            switch (AdminConsoleMode)
            {
                case OperationMode.Full:
                    safeMode = OperationMode.Full;
                    break;
                default:
                    break;
            }

            return safeMode;
        }

        public void InitializeScopeNode(OperationMode adminConsoleMode)
        {
            AdminConsoleMode = adminConsoleMode;
            // Publishes a mode change if the console mode differs from the current mode field,
            // using PluginName in the event. Setting PluginName beforehand keeps that name from
            // being null, and discovery below also needs it.
            Mode = AdminConsoleMode;

            var discoverer = IoC.Resolve<IPluginDiscovery>();

            // Children are discovered only in Full mode. In other modes orderedPlugins keeps
            // whatever it already holds.
            if (Mode == OperationMode.Full)
            {
                // Clear the plugins just in case they were set.
                // Avoid refresh doing duplicate setting of scope nodes.
                Children.Clear();
                orderedPlugins.Clear();

                // Discovery receives this node's PluginName, and the returned order sets both the
                // child node order and the initialization order.
                orderedPlugins.AddRange(discoverer.DiscoverPlugins(Mode, PluginName));
                foreach (var plugin in orderedPlugins)
                {
                    Children.Add(plugin.ScopeNode);
                }
            }

            Initialize();

            // Assigned after Initialize, so any verbs set inside Initialize are replaced with
            // Print only.
            EnabledStandardVerbs = StandardVerbs.Print;

            // Initialize the plugin's extensions
            foreach (var extension in extensions)
            {
                extension.InitializeExtension();
            }
            
            // Initialize the plugins contained within this plugin
            foreach (var plugin in orderedPlugins)
            {
                // Children initialize with this node's effective Mode, and they do so after this
                // node and its extensions.
                plugin.InitializeScopeNode(Mode);
            }
        }

        public void InitializeScopeNodeData()
        {
            InitializeData();

            //Initialize the plugins extensions data
            foreach (var extension in extensions)
            {
                extension.InitializeExtensionData();
            }

            foreach (IPluggableScopeNode plugin in orderedPlugins)
            {
                plugin.InitializeScopeNodeData();
            }

            // Subscribes only after all data is loaded, so refresh requests reach this node only
            // once InitializeScopeNodeData has run.
            EventAggregator.GetEvent<RequestRefreshEvent>().Subscribe(OnRefreshRequested);
        }

        void IPluggableScopeNodeFramework.OnRefresh(AsyncStatus status)
        {
            OnRefresh(status);
        }

        /// <summary>
        /// Null args refresh every subscribed node. Otherwise only the node whose PluginName
        /// exactly equals ServiceName refreshes, with a null AsyncStatus passed through to the base
        /// OnRefresh.
        /// </summary>
        private void OnRefreshRequested(ServiceEventArgs args)
        {
            if (args == null || PluginName.Equals(args.ServiceName))
            {
                ((IPluggableScopeNodeFramework)this).OnRefresh(null);
            }
        }

        /// <summary>
        /// Stores the value, then rebuilds actions. Extension columns are collected only when
        /// GetIdentityColumn returns a column, but SetExtensionColumns is always called, with an
        /// empty list otherwise.
        /// </summary>
        private void SetContextObject(object value)
        {
            contextObject = value;
            RefreshActions();

            var extraColumns = new List<GridColumnViewModel>();

            var identityColumn = GetIdentityColumn();

            foreach (var extension in extensions)
            {
                if (identityColumn != null)
                {
                    var extensionColumns = extension.GetExtensionColumns(identityColumn);

                    if (extensionColumns != null)
                    {
                        extraColumns.AddRange(extensionColumns);
                    }
                }
            }

            SetExtensionColumns(extraColumns);
        }

        private void RaiseModeChanged()
        {
            // Sends the plugin name, the property name "Mode" and the new effective mode.
            EventAggregator.GetEvent<PluginPropertyChangedEvent>().Publish(
                new PluginPropertyChangedEventArgs(PluginName, "Mode", Mode));
        }
    }
}
