/*
 * Maps plugin names to registered scope nodes and moves the console's selection to them. Register
 * fills the map, Clear empties it, and ShowNode looks a name up and asks the FormView of the
 * current SelectedView to select that node. A name that was never registered is only traced and
 * otherwise ignored. ShowNode and ShowRootNode both act through SelectedView, so a view must be
 * assigned first. Assigning a different DeliveryServicesFormView also makes its
 * DeliveryServicesNode re-check its configuration status.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Navigation
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
    using Obrotro.DeliveryServices.Admin.Utils;

    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using Obrotro.DeliveryServices.Admin.SnapIn.Root;
    using Microsoft.ManagementConsole;

    public class Navigator : INavigator
    {
        /// <summary>
        /// Keyed by PluginName with the default string comparer, so lookups are ordinal and
        /// case-sensitive.
        /// </summary>
        private readonly Dictionary<string, IPluggableScopeNodeFramework> nodes;

        private IPluggableScopeNodeView selectedView;

        public Navigator()
        {
            this.nodes = new Dictionary<string, IPluggableScopeNodeFramework>();
        }

        public void Clear()
        {
            this.nodes.Clear();
        }

        public void ShowNode(string pluginName)
        {
            ShowNode(pluginName, SelectedView.View);
        }

        public void ShowRootNode()
        {
            SelectedView.View.SelectScopeNode(IoC.Resolve<IPluggableRootNode>().RootNode);
        }

        public IPluggableScopeNodeView SelectedView
        {
            get
            {
                return this.selectedView;
            }

            set
            {
                // Reassigning the current view does nothing, so the configuration check below runs
                // only when the selection actually changes.
                if (this.selectedView != value)
                {
                    this.selectedView = value;

                    // Exact type comparison: a subclass of DeliveryServicesFormView does not
                    // trigger the status check.
                    if (selectedView.GetType() == typeof(DeliveryServicesFormView))
                    {
                        Logger.TraceInfo("Navigator.SelectedView set to DeliveryServicesFormView");

                        DeliveryServicesNode deliveryServicesNode = selectedView.View.ScopeNode as DeliveryServicesNode;
                        if (deliveryServicesNode != null)
                            deliveryServicesNode.CheckConfigurationStatus();
                    }
                }
            }
        }

        public void Register(IPluggableScopeNode scopeNode)
        {
            if (scopeNode == null)
            {
                throw new ArgumentNullException("scopeNode");
            }

            if (string.IsNullOrEmpty(scopeNode.PluginName))
            {
                throw new ArgumentOutOfRangeException("scopeNode");
            }

            // Dictionary.Add throws ArgumentException when another node is already registered
            // under the same name.
            this.nodes.Add(scopeNode.PluginName, scopeNode);
        }

        private void ShowNode(string pluginName, FormView view)
        {
            Logger.TraceInfo("Clicked to navigate to {0}", pluginName);

            IPluggableScopeNodeFramework scopeNodeFramework;
            if (this.nodes.TryGetValue(pluginName, out scopeNodeFramework))
            {
                Logger.TraceInfo("Selecting node for {0}", pluginName);
                view.SelectScopeNode(scopeNodeFramework.ScopeNode);
            }
        }
    }
}
