/*
 * Reads the unified experience endpoint site configured for a store through
 * Get-DSUnifiedExperienceEndpointsForStore, and exposes it as X1Site once SetResult has run.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetReceiverX1SiteForStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Constructors

        public GetReceiverX1SiteForStoreCommand(IISSiteDetails siteDetails)
        {
            BuildParameters(siteDetails);
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Returns the store's X1 site, if one exists, otherwise
        ///     null.
        /// </summary>
        public string X1Site { get; private set; }

        #endregion

        #region PowerShellCommand methods
        public string CommandText
        {
            get { return "Get-DSUnifiedExperienceEndpointsForStore"; }
        }

        /// <summary>
        /// Called only from the constructor, so the store's site id and virtual path are added
        /// once.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails)
        {
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
        }

        /// <summary>
        ///     Update this command instance after executing the PowerShell command.
        /// </summary>
        /// <param name="results">The results of executing the PowerShell command.</param>
        public void SetResult(Collection<PSObject> results)
        {
            // With no result, X1Site keeps its current value, which is null on a new instance.
            if (!results.HasResult())
            {
                return;
            }

            // Each result overwrites X1Site, so when several objects come back the EndpointSite of
            // the last one is kept. For results A then B, X1Site ends as B's value.
            foreach (var result in results)
            {
                X1Site = result.GetStringValue("EndpointSite");
            }
        }
        #endregion
    }
}
