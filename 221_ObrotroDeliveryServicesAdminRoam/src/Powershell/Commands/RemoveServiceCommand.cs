/*
 * Builds a no-result command that deletes a service through Remove-DSGlobalService, sending only
 * the DTO's ID as ServiceId.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class RemoveServiceCommand : PowerShellCommandNoResultBase
    {
        public RemoveServiceCommand(ServiceDTO service)
        {
            CommandText = "Remove-DSGlobalService";
            Parameters.Add("ServiceId", service.ID);
        }
    }
}
