/*
 * Finds plugin scope nodes for a console mode and parent name, and extensions for a service name.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    public interface IPluginDiscovery
    {
        IList<IPluggableScopeNodeFramework> DiscoverPlugins(OperationMode adminConsoleMode, string parentName);
        IList<Extensions.AdminConsoleExtensionBase> DiscoverExtensions(string serviceName);
    }
}
