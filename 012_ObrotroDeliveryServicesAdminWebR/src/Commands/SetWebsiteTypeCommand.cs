/*
 * Switches a site's experience through Set-DSClassicSiteExperience. BuildParameters reduces the
 * ReceiverExperience value to a single boolean, and SetResult ignores results.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class SetWebsiteTypeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetWebsiteTypeCommand(IISSiteDetails receiverSiteDetails, ReceiverExperience websiteType)
        {
            BuildParameters(receiverSiteDetails, websiteType);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails, ReceiverExperience websiteType)
        {
            Parameters.Add("SiteId", receiverSiteDetails.Id);
            Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
            // This is true only for Classic, and every other ReceiverExperience value sends false.
            // CreateSummary reads ClassicEnabled back, mapping true to Classic and false to
            // Modern, so a Modern setting reads back as Modern.
            Parameters.Add("ClassicEnabled", websiteType == ReceiverExperience.Classic);
        }

        public string CommandText { get { return "Set-DSClassicSiteExperience"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //This command does not return a result.
        }
    }
}
