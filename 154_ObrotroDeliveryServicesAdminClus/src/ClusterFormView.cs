/*
 * View for the cluster scope node; it adds nothing to its pluggable base.
 */
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    class ClusterFormView : PluggableScopeNodeViewBase
    {
        public ClusterFormView()
        {
        }
    }
}
