/*
 * Builds a command for Update-DSRoamingAuthenticationCertificate that sends a certificate ID and
 * the certificate's thumbprint. It implements IPowerShellCommand directly rather than through a
 * no-result base, so it supplies its own fixed CommandText and an empty SetResult that ignores any
 * output.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateAuthenticationCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationCertificate(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            Parameters.Add("AuthCertificateId", serviceTokenCertificateId);
            Parameters.Add("AuthCertificateThumbprint", serviceTokenCertificate.Thumbprint);
        }

        public string CommandText
        {
            get { return "Update-DSRoamingAuthenticationCertificate"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
