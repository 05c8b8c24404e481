using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    /// <summary>
    /// Wraps Get-STFWebReceiverService: every web site, or the one at the given site id and path.
    /// </summary>
    [Localizable(false)]
    public class GetWebReceiverServices : PowerShellCommandBase, IPowerShellCommand
    {
        public GetWebReceiverServices()
        {
            WebReceiverServices = new List<WebReceiverService>();
        }

        public GetWebReceiverServices(IISSiteDetails siteDetails) : this()
        {
            Parameters.Add("SiteId", siteDetails.Id);
            Parameters.Add("VirtualPath", siteDetails.VirtualPath);
        }

        public string CommandText { get { return "Get-STFWebReceiverService"; } }

        public List<WebReceiverService> WebReceiverServices { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            foreach (var result in results)
            {
                WebReceiverServices.Add((WebReceiverService)result.BaseObject);
            }
        }
    }
}
