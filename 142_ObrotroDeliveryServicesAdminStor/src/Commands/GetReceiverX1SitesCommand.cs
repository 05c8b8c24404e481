/*
 * Lists the unified experience virtual paths for a store through
 * Get-DSUnifiedExperienceVirtualPaths, and collects each returned object, as text, into
 * SiteSummaries.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetReceiverX1SitesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Created once and exposed directly by SiteSummaries, so callers see the same list that
        /// SetResult appends to.
        /// </summary>
        private readonly List<string> siteSummaries = new List<string>();

        #region Constructors

        public GetReceiverX1SitesCommand(IISSiteDetails siteDetails)
        {
            BuildParameters(siteDetails);
        }
        #endregion

        #region Instance Properties

        public string CommandText => "Get-DSUnifiedExperienceVirtualPaths";
        #endregion

        #region Instance methods

        private void BuildParameters(IISSiteDetails storeSiteDetails)
        {
            Parameters.Add("SiteId", storeSiteDetails.Id);
            // This cmdlet takes the store's path under the name StoreVirtualPath rather than
            // VirtualPath.
            Parameters.Add("StoreVirtualPath", storeSiteDetails.VirtualPath);
        }

        /// <summary>
        ///     Returns a list of X1 sites for a particular store
        /// </summary>
        public List<string> SiteSummaries => siteSummaries;

        /// <summary>
        ///     Update this command instance after executing the PowerShell command.
        /// </summary>
        /// <param name="results">The results of executing the PowerShell command.</param>
        public void SetResult(Collection<PSObject> results)
        {
            // With no result the list is left unchanged, which means empty on a new instance.
            if (!results.HasResult())
            {
                return;
            }

            foreach (var result in results)
            {
                // Uses the object's own string form rather than a named member. Entries are
                // appended, so a second SetResult call adds to the earlier ones.
                siteSummaries.Add(result.ToString());
            }
        }
        #endregion
    }
}
