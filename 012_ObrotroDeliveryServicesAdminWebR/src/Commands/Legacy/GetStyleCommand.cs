/*
 * Reads Get-DSSiteStyle for one site and fills CustomStyle with five strings: the two logo paths,
 * the header background and foreground colours, and the link colour.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;


namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetStyleCommand : PowerShellCommandBase, IPowerShellCommand
    { 
        public StyleInfo CustomStyle { get; private set; }
        public GetStyleCommand(IISSiteDetails iisSiteDetails)
        {
            // Created before any call, so CustomStyle is never null even when the cmdlet returns
            // nothing and SetResult exits early.
            this.CustomStyle = new StyleInfo();

            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSSiteStyle"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            // Each result object overwrites all five fields, so only the last object's values
            // remain. For example, HeaderLogoPath values X then Y leave Y, even if the second
            // object lacks other fields.
            foreach (var result in results)
            {
                this.CustomStyle.HeaderLogoPath = result.GetStringValue("HeaderLogoPath");
                this.CustomStyle.LogonLogoPath = result.GetStringValue("LogonLogoPath");
                this.CustomStyle.HeaderBackgroundColor = result.GetStringValue("HeaderBackgroundColor");
                this.CustomStyle.HeaderForegroundColor = result.GetStringValue("HeaderForegroundColor");
                this.CustomStyle.LinkColor = result.GetStringValue("LinkColor");
            }
        }
    }
}
