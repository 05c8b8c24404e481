// The admin farm business layer's UpdateFarmSetCommand: writes a farm set of the site's store or
// resources service through the script module (Update-DSFarmSet).
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateFarmSetCommand : PowerShellCommandNoResultBase
    {
        public UpdateFarmSetCommand(long siteId, string virtualPath, Farmset farmset)
        {
            CommandText = "Update-DSFarmSet";
            Parameters.Add("SiteId", siteId);
            Parameters.Add("ResourcesVirtualPath", virtualPath);
            Parameters.Add("FarmsetName", farmset.Name);
            Parameters.Add("FarmsetSettings", farmset.FarmsetSettings);
            Parameters.Add("Farms", farmset.Farms.ToArray());
        }
    }
}
