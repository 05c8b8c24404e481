/*
 * Runs Get-DSStores with no parameters. Each returned store becomes a WebReceiverSiteSummary
 * holding its base URL, anonymous flag and virtual path, and these are collected in SiteSummaries
 * in result order.
 */
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetStoresCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get { return "Get-DSStores"; }
        }

        /// <summary>
        /// Readonly and created at declaration, so SiteSummaries always returns this same list.
        /// Repeated SetResult calls append to it.
        /// </summary>
        private readonly List<WebReceiverSiteSummary> siteSummaries = new List<WebReceiverSiteSummary>();

        public List<WebReceiverSiteSummary> SiteSummaries
        {
            get { return this.siteSummaries; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            foreach (var store in results)
            {
                AddStoreDetails(store);
            }
        }

        private void AddStoreDetails(PSObject psObject)
        {
            // BaseUrl is stored as StoreUrl. This uses the Member-value helpers rather than
            // GetStringValue; fields not listed keep their defaults.
            var summary = new WebReceiverSiteSummary
                      {
                          StoreUrl = psObject.GetStringMemberValue("BaseUrl"),
                          IsAnonymousStore = psObject.GetBoolMemberValue("IsAnonymousStore"),
                          StoreVirtualPath = psObject.GetStringMemberValue("VirtualPath")
                      };

            this.siteSummaries.Add(summary);
        }
    }
}
