/*
 * Wraps the Update-DSAuthenticationRelyingPartyCertificate cmdlet. A site location, the id of a
 * relying party certificate and the thumbprint of a given certificate are sent as named
 * parameters, and SetResult keeps nothing.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions;
    using Obrotro.DeliveryServices.Admin.Utils.Certificates;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class UpdateAuthenticationRelyingPartyCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationRelyingPartyCertificate(IISSiteDetails authLocation, string certificateId, ICertificate certificate)
        {
            this.BuildParameters(authLocation, certificateId, certificate);
        }

        /// <summary>
        /// The certificate id is passed through unchanged, while the certificate contributes only
        /// its Thumbprint, under RelyingCertificateThumbprint. authLocation and certificate are
        /// dereferenced here, so both must be non-null.
        /// </summary>
        private void BuildParameters(IISSiteDetails authLocation, string certificateId, ICertificate certificate)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("RelyingCertificateId", certificateId);
            Parameters.Add("RelyingCertificateThumbprint", certificate.Thumbprint);
        }

        public string CommandText
        {
            get
            {
                return "Update-DSAuthenticationRelyingPartyCertificate";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // nothing to do here
        }
    }
}
