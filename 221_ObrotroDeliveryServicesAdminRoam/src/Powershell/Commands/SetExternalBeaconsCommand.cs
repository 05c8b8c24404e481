/*
 * Builds a no-result command that passes a list of BeaconDTO objects to
 * Set-DSGlobalExternalBeacons as one Beacons parameter. Unlike the single-beacon commands, it does
 * not split the DTOs into fields.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetExternalBeaconsCommand : PowerShellCommandNoResultBase
    {
        public SetExternalBeaconsCommand(List<BeaconDTO> beacons)
        {
            CommandText = "Set-DSGlobalExternalBeacons";
            Parameters.Add("Beacons", beacons);
        }
    }
}
