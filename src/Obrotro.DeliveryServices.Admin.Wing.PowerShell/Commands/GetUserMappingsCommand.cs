// The admin farm business layer's GetUserMappingsCommand: reads the user-to-farm mappings of the
// site's store or resources service through the script module (Get-DSUserFarmMappings).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Wing.PowerShell.Commands
{
    [Localizable(false)]
    public class GetUserMappingsCommand : PowerShellCommandWithResultsBase
    {
        public GetUserMappingsCommand(long siteId, string virtualPath)
        {
            CommandText = "Get-DSUserFarmMappings";
            Parameters.Add("SiteId", siteId);
            Parameters.Add("ResourcesVirtualPath", virtualPath);
        }

        public bool HasUserMappings { get; private set; }

        protected override void ExtractResults(Collection<PSObject> results)
        {
            HasUserMappings = true;
        }
    }
}
