/*
 * Fetches one service by its ServiceRef through Get-DSGlobalService and converts the returned
 * Service value to a ServiceDTO with Utilities.ExtractService.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class GetServiceCommand : PowerShellCommandWithResultBase
    {
        public GetServiceCommand(string serviceRef)
        {
            CommandText = "Get-DSGlobalService";
            Parameters.Add("ServiceRef", serviceRef);
            Service = null;
        }

        public ServiceDTO Service { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            // The Service value is read as a PSObject and then handed to the extractor, and
            // Service stays null until this runs.
            var psObject = result.GetValue<PSObject>("Service");
            Service = Utilities.ExtractService(psObject);
        }
    }
}
