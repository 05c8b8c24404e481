/*
 * Wraps the Update-DSAuthenticationCertificate cmdlet, which is given a site location and the
 * thumbprint of a certificate; SetResult keeps no result.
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
    public class UpdateAuthenticationCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationCertificate(IISSiteDetails authLocation, ICertificate certificate)
        {
            BuildParameters(authLocation, certificate);
        }

        /// <summary>
        /// Only the certificate's Thumbprint is sent, not the certificate object itself. Both
        /// arguments are dereferenced here and must be non-null, and the values are read once, at
        /// construction.
        /// </summary>
        private void BuildParameters(IISSiteDetails authLocation, ICertificate certificate)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("Thumbprint", certificate.Thumbprint);
        }

        public string CommandText
        {
            get
            {
                return "Update-DSAuthenticationCertificate";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // nothing to do here
        }
    }
}
