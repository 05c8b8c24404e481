/*
 * Builds a no-result command that creates a service through Add-DSGlobalService by spreading the
 * ServiceDTO over six named cmdlet parameters.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddServiceCommand : PowerShellCommandNoResultBase
    {
        public AddServiceCommand(ServiceDTO service)
        {
            CommandText = "Add-DSGlobalService";
            Parameters.Add("ServiceRef", service.ServiceRef);
            Parameters.Add("ServiceId", service.ID);
            Parameters.Add("ServiceDescription", service.Description);
            Parameters.Add("ServiceName", service.Name);
            Parameters.Add("ServiceAddress", service.Address);
            // ServiceType is sent as its ToString text while the other values pass unchanged, so
            // the cmdlet receives a string for this one field.
            Parameters.Add("ServiceType", service.ServiceType.ToString());
        }
    }
}
