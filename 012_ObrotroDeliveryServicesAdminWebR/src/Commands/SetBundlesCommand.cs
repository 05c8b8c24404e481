/*
 * Sends a set of app groups to Set-DSBundles for one IIS site. The AppGroups from the given
 * AppGroupsInfo go out under the parameter name Bundles, next to the site id and virtual path.
 * SetResult ignores results.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class SetBundlesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetBundlesCommand(IISSiteDetails iisSiteDetails, AppGroupsInfo appGroupsInfo)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("Bundles", appGroupsInfo.AppGroups);
        }
        public string CommandText { get { return "Set-DSBundles"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //This command does not return a result.
        }
    }
}
