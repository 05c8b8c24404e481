// The admin console's framework settings (mode, enabled flag, deployment kind), run through the
// framework script module (implemented by FrameworkBL, 233).
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces
{
    public interface IFrameworkBL
    {
        OperationMode GetAdminConsoleOperationMode();
        void SetAdminConsoleOperationMode(OperationMode mode);
        void SetAdminConsoleIsEnabled(bool isEnabled);
        void SetIsRalveVanSideBySideDeployment(bool isRalveVanSideBySideDeployment);
        bool GetIsMultiTenantDeployment();
    }
}
