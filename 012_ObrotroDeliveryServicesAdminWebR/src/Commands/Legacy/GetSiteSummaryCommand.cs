/*
 * Runs Get-DSWebReceiverSummary for a site id and virtual path, and sets Summary from the first
 * result through the inherited CreateSummary.
 */
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetSiteSummaryCommand : SiteSummaryCommandBase
    {
        public GetSiteSummaryCommand(long siteId, string virtualPath)
        {
            // Takes the raw id and path rather than an IISSiteDetails, but sends the same SiteId
            // and VirtualPath parameter names as the other site commands.
            this.Parameters.Add("SiteId", siteId);
            this.Parameters.Add("VirtualPath", virtualPath);
        }

        public override string CommandText
        {
            get { return "Get-DSWebReceiverSummary"; }
        }

        /// <summary>
        /// Has a public setter, unlike the result properties of the sibling commands, so callers
        /// can assign or clear it directly.
        /// </summary>
        public WebReceiverSiteSummary Summary { get; set; }

        public override void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                // Reset to null on an empty result, so a value from an earlier run does not
                // linger.
                this.Summary = null;
                return;
            }

            var firstResult = results[0];
            this.Summary = CreateSummary(firstResult);

            foreach (var summary in results) {
                CreateSummary(summary);
            }
        }
    }
}
