/*
 * Wraps the Remove-DSAuthenticationRelyingPartyCertificate cmdlet. The constructor turns a site
 * location, a relying party id and a certificate id into named parameters, and SetResult discards
 * any output.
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
    public class RemoveAuthenticationRelyingPartyCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveAuthenticationRelyingPartyCertificate(IISSiteDetails authLocation, string relyingPartyId, string certificateId)
        {
            this.BuildParameters(authLocation, relyingPartyId, certificateId);
        }

        /// <summary>
        /// Both ids are passed through unchanged. The relying party id goes out under the name
        /// RelyingServiceId, so that is the parameter name the cmdlet receives, and authLocation
        /// must be non-null because it is dereferenced here.
        /// </summary>
        private void BuildParameters(IISSiteDetails authLocation, string relyingPartyId, string certificateId)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("RelyingServiceId", relyingPartyId);
            Parameters.Add("RelyingCertificateId", certificateId);
        }

        public string CommandText
        {
            get
            {
                return "Remove-DSAuthenticationRelyingPartyCertificate";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // nothing to do here
        }
    }
}
