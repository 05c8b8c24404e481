/*
 * Registers pluggable scope nodes, shows one by plugin name or the root, and tracks the selected
 * view.
 */
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public interface INavigator
    {
        void Register(IPluggableScopeNode scopeNode);
        void Clear();
        void ShowNode(string pluginName);
        void ShowRootNode();
        IPluggableScopeNodeView SelectedView { get; set; }
    }
}
