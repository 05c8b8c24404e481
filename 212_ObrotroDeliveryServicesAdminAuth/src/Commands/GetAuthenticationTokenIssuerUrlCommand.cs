/*
 * Runs Get-DSAuthenticationTokenIssuerUrl for one site and virtual path and keeps the token issuer
 * URL it returns. The constructor turns the site details into SiteId and VirtualPath parameters.
 * SetResult reads the TokenIssuerUrl member of the first result object into Url, or sets Url to
 * null when HasResult reports nothing.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class GetAuthenticationTokenIssuerUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAuthenticationTokenIssuerUrlCommand(IISSiteDetails authLocation)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
        }

        public string CommandText
        {
            get
            {
                return "Get-DSAuthenticationTokenIssuerUrl";
            }
        }

        public string Url { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if(!results.HasResult())
            {
                // Url is reset to null rather than left as before, so a repeated call without
                // output does not keep an older URL.
                Url = null;
                return;
            }

            // Only the first object is read, and any further results are ignored.
            PSObject psUrl = results[0];
            Url = psUrl.GetStringMemberValue("TokenIssuerUrl");
        }
    }
}
