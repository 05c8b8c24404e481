/*
 * Builds a command for Update-DSRoamingCertificate that sends only the given certificate's
 * thumbprint. It implements IPowerShellCommand directly, and its empty SetResult ignores whatever
 * the cmdlet returns.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateRoamingCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateRoamingCertificate(ICertificate certificate)
        {
            // The thumbprint is read at construction, so a null certificate throws here.
            Parameters.Add("Thumbprint", certificate.Thumbprint);
        }

        public string CommandText
        {
            get { return "Update-DSRoamingCertificate"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
