/*
 * Asks Get-DSDefaultPnaConfigUrl for a site's default PNA config URL and exposes it in
 * DefaultPnaConfigUrl after SetResult runs.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class GetDefaultPnaConfigUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Instance methods
        public GetDefaultPnaConfigUrlCommand(long siteId)
        {
            Parameters.Add("siteId", siteId);
        }

        public string CommandText
        {
            get { return "Get-DSDefaultPnaConfigUrl"; }
        }

        public string DefaultPnaConfigUrl { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            // Cleared first, so a reused instance or a run with no output ends with null instead
            // of an old URL.
            DefaultPnaConfigUrl = null;
            if (!results.HasResult())
            {
                return;
            }

            // Only the first result is read, and only its PnaConfigUrl member is used.
            DefaultPnaConfigUrl = results[0].GetStringMemberValue("PnaConfigUrl");
        }
        #endregion
    }
}
