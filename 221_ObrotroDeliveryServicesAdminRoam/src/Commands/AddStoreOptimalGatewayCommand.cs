/*
 * Prepares a no-result PowerShell command that adds an optimal gateway mapping for a store. The
 * store is identified by site ID and virtual path, and each constructor argument is passed
 * straight through as a named parameter of the same meaning.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class AddStoreOptimalGatewayCommand : PowerShellCommandNoResultBase
    {
        public AddStoreOptimalGatewayCommand (long siteId, string virtualPath, string gatewayId, List<string> farms, bool useTwoTickets, bool enabledOnDirectAccess, List<string> zones)
            : base()
        {
            CommandText = @"Add-DSStoreOptimalGateway";

            Parameters.Add(@"SiteId", siteId);
            Parameters.Add(@"VirtualPath", virtualPath);
            Parameters.Add(@"GatewayId", gatewayId);
            // The farm and zone lists are handed over as they are, with no null or emptiness
            // check.
            Parameters.Add(@"Farms", farms);
            Parameters.Add(@"UseTwoTickets", useTwoTickets);
            Parameters.Add(@"EnabledOnDirectAccess", enabledOnDirectAccess);
            Parameters.Add(@"Zones", zones);
        }
    }
}
