/*
 * Sends a whole ServiceDTO to Update-DSGlobalService as one Service parameter and reads back the
 * result's Updated flag as a bool.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateServiceCommand : PowerShellCommandWithResultBase
    {
        public UpdateServiceCommand(ServiceDTO service)
        {
            CommandText = "Update-DSGlobalService";
            Parameters.Add("Service", service);
            // Updated stays false until ExtractResult sets it from the returned object.
            Updated = false;
        }

        public bool Updated { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            Updated = result.GetBoolValue("Updated");
        }
    }
}
