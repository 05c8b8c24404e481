/*
 * Exposes the MMC FormView behind a scope node's view.
 */
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public interface IScopeNodeView
    {
        #region Properties

        FormView View
        {
            get;
        }

        #endregion Properties
    }
}
