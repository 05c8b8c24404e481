/*
 * Wraps the Add-DSAuthenticationRelyingPartyCertificate cmdlet as a command object. The
 * constructor fills the inherited Parameters collection with the IIS site id and virtual path, the
 * relying party id, the certificate id and the certificate thumbprint. A runner executes the
 * cmdlet named by CommandText, and SetResult discards whatever it returns.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class AddAuthenticationRelyingPartyCertificate : PowerShellCommandBase, IPowerShellCommand
    {
         public AddAuthenticationRelyingPartyCertificate(IISSiteDetails authLocation, string relyingPartyId, string certificateId, ICertificate certificate)
        {
            BuildParameters(authLocation, relyingPartyId, certificateId, certificate);
        }

        private void BuildParameters(IISSiteDetails authLocation, string relyingPartyId, string certificateId, ICertificate certificate)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            // The relying party id is passed under the cmdlet parameter name RelyingServiceId.
            Parameters.Add("RelyingServiceId", relyingPartyId);
            Parameters.Add("RelyingCertificateId", certificateId);
            // Only the thumbprint string is sent, not the certificate object; a null certificate
            // throws here, as does a null authLocation above.
            Parameters.Add("RelyingCertificateThumbprint", certificate.Thumbprint);
        }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Add-DSAuthenticationRelyingPartyCertificate"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // Do nothing as 'Add-DSAuthenticationRelyingPartyCertificate' does not return anything.
        }

        #endregion
    }
}
