/*
 * Asks for the authentication service summary of one site and virtual path. The constructor passes
 * those two values as command parameters, and SetResult turns the first returned object into
 * Summary through CreateSummary from the base class.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Interfaces.PowerShell;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands.Legacy
{
    [Localizable(false)]
    public class GetAuthenticationServiceSummaryCommand: AuthenticationServiceSummaryCommandBase
    {
        /// <summary>
        /// These parameter names must match the names the PowerShell command expects.
        /// </summary>
        public GetAuthenticationServiceSummaryCommand(long siteId, string virtualPath)
        {
            Parameters.Add("SiteId", siteId);
            Parameters.Add("VirtualPath", virtualPath);
        }

        public override string CommandText
        {
            get { return "Get-DSAuthenticationServiceSummary"; }
        }

        public AuthenticationSiteSummary Summary
        {
            get;
            set;
        }

        public override void SetResult(System.Collections.ObjectModel.Collection<PSObject> results)
        {
            // When there is no result, Summary is set to null rather than left at its previous
            // value.
            if (!results.HasResult())
            {
                Summary = null;
                return;
            }

            // Only the first object is used, and any further results are ignored.
            PSObject result = results[0];
            Summary = CreateSummary(result);
        }
    }
}
