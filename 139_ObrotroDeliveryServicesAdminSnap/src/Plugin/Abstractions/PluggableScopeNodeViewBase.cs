/*
 * Form view for a plugin scope node that initializes lazily. The first of OnInitialize or OnShow
 * runs InitializeView and then initializes the extensions, and the flag prevents a repeat. The
 * first OnShow also loads view data once, and every show makes this the navigator's selected view.
 * Setting Context rebuilds the selection's actions pane from GetViewActions, then raises
 * ContextChanged.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    public class PluggableScopeNodeViewBase : FormView, IPluggableScopeNodeView
    {
        public delegate void ContextObjectChangedEventHandler();
        public event ContextObjectChangedEventHandler ContextChanged;

        private readonly List<AdminConsoleExtensionBase> extensions;
        /// <summary>
        /// One-shot guards: isPluginInitialized covers InitializeView and extension setup, and
        /// isDataInitialized covers InitializeViewData.
        /// </summary>
        private bool isDataInitialized;
        private bool isPluginInitialized;
        private object contextObject;

        protected PluggableScopeNodeViewBase()
        {
            MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
            EventAggregator = IoC.Resolve<IEventAggregator>();
            extensions = new List<AdminConsoleExtensionBase>();
        }

        public IMessageBoxProvider MessageBoxProvider { get; private set; }
        protected IEventAggregator EventAggregator { get; private set; }
        /// <summary>
        /// The cast requires that the owning scope node implements IPluggableScopeNode.
        /// </summary>
        public IPluggableScopeNode PluggableScopeNode { get { return (IPluggableScopeNode)this.ScopeNode; } }

        public List<AdminConsoleExtensionBase> Extensions { get { return extensions; } }

        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            InitializePluginInternal();
        }

        protected override void OnShow()
        {
            // Called here too, so a view shown without OnInitialize still initializes before its
            // data loads. The flag makes the second call do nothing.
            InitializePluginInternal();
            if (!isDataInitialized)
            {
                isDataInitialized = true;
                InitializeViewData();
            }
            // Runs on every show, not just the first.
            IoC.Resolve<INavigator>().SelectedView = this;
        }

        private void InitializePluginInternal()
        {
            if (!isPluginInitialized)
            {
                isPluginInitialized = true;
                InitializeView();

                foreach (var extension in extensions)
                {
                    extension.InitializeExtension();
                }
            }
        }

        private void BeginContextActionUpdates()
        {
            SelectionData.BeginUpdates();
        }

        protected void SetContextActionsDisplayName(string displayName)
        {
            SelectionData.DisplayName = displayName;
            // Updates the selection's display name, with null passed for the remaining arguments.
            SelectionData.Update(displayName, false, null, null);
        }

        protected void AddContextActions(ActionsPaneItem[] items)
        {
            SelectionData.ActionsPaneItems.AddRange(items);
        }

        private void EndContextActionUpdates()
        {
            SelectionData.EndUpdates();
        }

        protected void ClearContextActionData()
        {
            SelectionData.Clear();
        }

        private void ClearContextActions()
        {
            SelectionData.ActionsPaneItems.Clear();
        }

        public object Context
        {
            get { return contextObject; }
            set { SetContextObject(value); }
        }

        public FormView View
        {
            get { return this; }
        }

        /// <summary>
        /// For plugin initialization
        /// </summary>
        protected virtual void InitializeView()
        {
        }

        /// <summary>
        /// For Loading data specific to plugin
        /// </summary>
        protected virtual void InitializeViewData()
        {
        }

        protected virtual IList<ActionsPaneItemWrapper> GetViewActions()
        {
            return null;
        }

        protected virtual void SetContextMenuItems()
        {
        }

        private void SetContextObject(object value)
        {
            contextObject = value;

            SetContextActions();
            RaiseContextChanged();
        }

        protected void SetContextActions()
        {
            // The Begin/End pair brackets the changes. The pane items are cleared, then the
            // selection data, before the new actions are added.
            BeginContextActionUpdates();

            ClearContextActions();
            ClearContextActionData();

            var viewActions = new List<ActionsPaneItemWrapper>();

            var actions = GetViewActions();
            
            if (actions != null)
            {
                viewActions.AddRange(actions);
            }

            // A null result from GetViewActions leaves the pane empty.
            AddContextActions(viewActions.Select(a => a.ActionsPaneItem).ToArray());

            EndContextActionUpdates();

            // Runs after EndUpdates, outside the update bracket.
            SetContextMenuItems();
        }

        private void RaiseContextChanged()
        {
            // Fires only when at least one handler is attached, and passes no arguments.
            if (ContextChanged != null)
            {
                ContextChanged();
            }
        }
    }
}
