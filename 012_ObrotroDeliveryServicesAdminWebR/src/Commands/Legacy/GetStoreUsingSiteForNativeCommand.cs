/*
 * Asks Get-DSStoreUsingSiteForNative which store a site uses, and derives StoreName from the
 * VirtualPath of the first result.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetStoreUsingSiteForNativeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetStoreUsingSiteForNativeCommand(IISSiteDetails iisSiteDetails)
        {
            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        /// <summary>
        /// Null until a result arrives. An empty result leaves it unchanged.
        /// </summary>
        public string StoreName { get; private set; }

        public string CommandText
        {
            get { return "Get-DSStoreUsingSiteForNative"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            // Only results[0] is read. The path must be non-null for the Replace call below.
            var storeVirtualPath = results[0].GetStringValue("VirtualPath");
            // Removes the "/Obrotro/" prefix wherever it appears, so "/Obrotro/Store" becomes
            // "Store".
            this.StoreName = storeVirtualPath.Replace("/Obrotro/", "");
        }
    }
}
