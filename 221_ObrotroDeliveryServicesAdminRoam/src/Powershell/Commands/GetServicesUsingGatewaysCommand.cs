/*
 * Asks Get-DSGlobalServicesUsingGateways for services and collects each returned object into a map
 * from its ServiceRef to its Name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class GetServicesUsingGatewaysCommand : PowerShellCommandWithResultsBase
    {
        public GetServicesUsingGatewaysCommand()
        {
            CommandText = "Get-DSGlobalServicesUsingGateways";
            Services = new Dictionary<string, string>();
        }

        public IDictionary<string, string> Services { get; private set; }

        /// <summary>
        /// Unlike the single-result commands, this override receives the whole output collection
        /// and visits every object in it.
        /// </summary>
        protected override void ExtractResults(System.Collections.ObjectModel.Collection<PSObject> result)
        {
            foreach (var r in result)
            {
                var serviceRef = r.GetStringValue("ServiceRef");
                var name = r.GetStringValue("Name");

                // Dictionary.Add throws on a repeated or null ServiceRef, so each row needs a
                // distinct, non-null ServiceRef.
                Services.Add(serviceRef, name);
            }
        }
    }
}
