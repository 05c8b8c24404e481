/*
 * Builds a Set-DSCategoryViewCollapsed request for one IIS site and passes the two booleans
 * unchanged beside the site id and virtual path. SetResult ignores results. The parameter names
 * CategoryViewCollapsed and MoveAppToUncategorized match the members that CreateSummary in
 * SiteSummaryCommandBase reads back into the site summary.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class SetCategoryViewCollapsedCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetCategoryViewCollapsedCommand(IISSiteDetails iisSiteDetails, bool cateogryViewCollapsed, bool moveAppToUncategorized)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("CategoryViewCollapsed", cateogryViewCollapsed);
            Parameters.Add("MoveAppToUncategorized", moveAppToUncategorized);
        }
        public string CommandText { get { return "Set-DSCategoryViewCollapsed"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //This command does not return a result.
        }
    }
}
