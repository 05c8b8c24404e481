/*
 * Sends Update-DSWebReceiversAuthenticationCertificate a certificate id and the thumbprint of the
 * given certificate. No site id or path is passed, and the output is discarded.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateAuthenticationCertificateCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAuthenticationCertificateCommand(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            BuildParameters(serviceTokenCertificateId, serviceTokenCertificate);
        }

        private void BuildParameters(string serviceTokenCertificateId, ICertificate serviceTokenCertificate)
        {
            Parameters.Add("AuthCertificateId", serviceTokenCertificateId);
            // Only the thumbprint of the certificate is passed on. A null certificate throws here,
            // while the constructor is still running.
            Parameters.Add("AuthCertificateThumbprint", serviceTokenCertificate.Thumbprint);
        }

        public string CommandText {
            get { return "Update-DSWebReceiversAuthenticationCertificate"; }
        }

        public void SetResult(Collection<PSObject> results) {}
    }
}
