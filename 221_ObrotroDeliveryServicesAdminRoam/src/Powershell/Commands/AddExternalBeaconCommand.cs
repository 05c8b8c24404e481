/*
 * Builds a no-result command that registers one external beacon through
 * Add-DSGlobalExternalBeacon, sending only the beacon's ID and address.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddExternalBeaconCommand : PowerShellCommandNoResultBase
    {
        public AddExternalBeaconCommand(BeaconDTO beacon)
        {
            CommandText = "Add-DSGlobalExternalBeacon";
            // Beacon members are read here, so a null beacon throws NullReferenceException at
            // construction.
            Parameters.Add("BeaconId", beacon.ID);
            Parameters.Add("BeaconAddress", beacon.Address);
        }
    }
}
