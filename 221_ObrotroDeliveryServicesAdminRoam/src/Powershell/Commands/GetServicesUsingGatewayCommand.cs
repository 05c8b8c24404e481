/*
 * Asks a PowerShell cmdlet which services use a given gateway. Each returned object is collected
 * into a map from its service reference to its display name, filled when ExtractResults receives
 * the cmdlet's output collection.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetServicesUsingGatewayCommand : PowerShellCommandWithResultsBase
    {
        public GetServicesUsingGatewayCommand(string gatewayID)
            : base()
        {
            CommandText = @"Get-DSGlobalServicesUsingGateway";

            Parameters.Add(@"GatewayID", gatewayID);

            Services = new Dictionary<string, string>();
        }

        public IDictionary<string, string> Services { get; private set; }

        protected override void ExtractResults (Collection<PSObject> result)
        {
            foreach (var serviceObj in result)
            {
                var serviceId = serviceObj.GetStringValue("ServiceRef");
                var serviceName = serviceObj.GetStringValue("Name");

                // Dictionary.Add throws if a service reference repeats across the results or is
                // null.
                Services.Add(serviceId, serviceName);
            }
        }
    }
}
