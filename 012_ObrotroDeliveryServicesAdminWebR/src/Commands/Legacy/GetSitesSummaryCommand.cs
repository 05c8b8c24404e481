/*
 * Runs the Get-DSWebReceiversSummary PowerShell command and turns its output into site summaries.
 * SetResult converts each returned object with the inherited CreateSummary and appends it to a
 * list that callers read through SiteSummaries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;

using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetSitesSummaryCommand : SiteSummaryCommandBase
    {
        #region Fields

        /// <summary>
        /// Only SetResult fills this list, and nothing here clears it, so a second SetResult call
        /// on the same instance adds to the earlier entries.
        /// </summary>
        private readonly List<WebReceiverSiteSummary> siteSummaries = new List<WebReceiverSiteSummary>();

        #endregion

        #region Properties

        public override string CommandText { get { return "Get-DSWebReceiversSummary"; } }

        public List<WebReceiverSiteSummary> SiteSummaries { get { return siteSummaries; } }

        #endregion

        #region Methods

        public override void SetResult(Collection<PSObject> results)
        {
            // When HasResult reports no result, the list keeps whatever it already holds.
            if (!PowerShellObjectUtils.HasResult(results)) return;

            foreach (PSObject psObj in results)
            {
                this.SiteSummaries.Add(this.CreateSummary(psObj));
            }
        }

        #endregion
    }
}
