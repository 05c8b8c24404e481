// The admin farm business layer's FarmsPowerShellModule ("FarmsModule"): reads the farm sets of a
// site's store or resources service and writes one back through the script module.
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Wing.PowerShell
{
    [Localizable(false)]
    public class FarmsPowerShellModule : PowerShellModule
    {
        public const string ModuleName = "FarmsModule";

        public FarmsPowerShellModule(ICommandRunnerFactory commandRunnerFactory)
            : base(commandRunnerFactory)
        {
            Name = ModuleName;
            ModuleFile = @"Cmdlets\FarmsModule.psm1";
        }

        public List<Farmset> GetFarmsets(IISSiteDetails iisSiteDetails)
        {
            var result = RunCommandSingleResult("Get-DSFarmSets", new Dictionary<string, object>
            {
                { "SiteId", iisSiteDetails.Id },
                { "ResourcesVirtualPath", iisSiteDetails.VirtualPath }
            });
            return result == null ? null : WingPowerShellHelper.GetFarmSets(result);
        }

        public void UpdateFarmSet(IISSiteDetails iisSiteDetails, Farmset farmset)
        {
            RunCommand(new UpdateFarmSetCommand(iisSiteDetails.Id, iisSiteDetails.VirtualPath, farmset));
        }
    }
}
