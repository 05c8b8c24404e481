/*
 * Defines a PowerShell command for Set-DSFarmsWithNullOptimalGateway. SiteId and
 * ResourcesVirtualPath are always passed. Farms and Zones are added only when the lists are
 * non-null.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{   
    [Localizable(false)]
    public class SetFarmsWithNullOptimalGatewayCommand : PowerShellCommandNoResultBase
    {
        public SetFarmsWithNullOptimalGatewayCommand(long siteId, string resourcesVirtualPath, List<string> farms, List<string> zones)
        {
            CommandText = @"Set-DSFarmsWithNullOptimalGateway";
            Parameters.Add("SiteId", siteId);
            Parameters.Add("ResourcesVirtualPath", resourcesVirtualPath);
            // A null list leaves the parameter out completely. An empty list is still passed to
            // the cmdlet.
            if (farms != null)
            {
                Parameters.Add("Farms", farms);
            }
            if (zones != null)
            {
                Parameters.Add("Zones", zones);
            }

        }
    }
}
