/*
 * Wraps the Install-DSWebReceiver cmdlet. The constructor copies six values from a CreateSiteInfo
 * into the inherited Parameters collection. Whatever runs the command reads CommandText and
 * Parameters, then passes the output to SetResult, which ignores it.
 */
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class CreateSiteCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public CreateSiteCommand(CreateSiteInfo createSiteInfo)
        {
            this.CreateSiteInfo = createSiteInfo;
            // BuildParameters reads CreateSiteInfo and its IISSiteDetails, so the property must be
            // assigned first. A null argument throws here, during construction.
            this.BuildParameters();
        }

        private void BuildParameters()
        {
            this.Parameters.Add("FriendlyName", this.CreateSiteInfo.IISSiteDetails.FriendlyName);
            this.Parameters.Add("SiteId", this.CreateSiteInfo.IISSiteDetails.Id);
            this.Parameters.Add("VirtualPath", this.CreateSiteInfo.IISSiteDetails.VirtualPath);
            // UseHttps and IsWebReceiverDefaultSite are passed as values taken straight from
            // CreateSiteInfo, with no conversion.
            this.Parameters.Add("UseHttps", this.CreateSiteInfo.UseHttps);
            this.Parameters.Add("StoreUrl", this.CreateSiteInfo.StoreUrl);
            this.Parameters.Add("IsWebReceiverDefaultSite", this.CreateSiteInfo.IsWebReceiverDefaultSite);
        }

        protected CreateSiteInfo CreateSiteInfo { get; set; }

        public string CommandText
        {
            get { return "Install-DSWebReceiver"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
