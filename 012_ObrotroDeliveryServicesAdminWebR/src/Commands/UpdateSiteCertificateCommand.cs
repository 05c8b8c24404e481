/*
 * Wraps Update-DSWebReceiverCertificate. It identifies the site by IIS id and virtual path, adds
 * the thumbprint of the supplied certificate, and ignores the output.
 */
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateSiteCertificateCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateSiteCertificateCommand(IISSiteDetails siteLocation, ICertificate certificate)
        {
            BuildParameters(siteLocation, certificate);
        }

        private void BuildParameters(IISSiteDetails siteLocation, ICertificate certificate)
        {
            Parameters.Add("SiteId", siteLocation.Id);
            Parameters.Add("VirtualPath", siteLocation.VirtualPath);
            // Only the thumbprint goes to the cmdlet, not the certificate object. A null
            // certificate or site throws during construction.
            Parameters.Add("Thumbprint", certificate.Thumbprint);
        }

        public string CommandText {
            get { return "Update-DSWebReceiverCertificate"; }
        }

        public void SetResult(Collection<PSObject> results) {}
    }
}
