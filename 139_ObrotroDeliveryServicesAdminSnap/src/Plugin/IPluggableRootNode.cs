/*
 * Exposes the MMC ScopeNode that serves as the root for pluggable nodes.
 */
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    public interface IPluggableRootNode
    {
        #region Properties

        ScopeNode RootNode
        {
            get;
        }

        #endregion Properties
    }
}
