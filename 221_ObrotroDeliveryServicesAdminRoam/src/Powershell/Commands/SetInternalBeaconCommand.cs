/*
 * Builds a no-result command that sets the internal beacon through Set-DSGlobalInternalBeacon,
 * using the same BeaconId and BeaconAddress pair as the external-beacon add command.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetInternalBeaconCommand : PowerShellCommandNoResultBase
    {
        public SetInternalBeaconCommand(BeaconDTO beacon)
        {
            CommandText = "Set-DSGlobalInternalBeacon";
            Parameters.Add("BeaconId", beacon.ID);
            Parameters.Add("BeaconAddress", beacon.Address);
        }
    }
}
