/*
 * Command object for Export-STFSamlEncryptionCertificate. The constructor sets the cmdlet name and
 * passes the authentication service and the destination file path as parameters. The cmdlet writes
 * the certificate to that path, and SetResult ignores its output.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    internal class ExportSAMLEncryptionCertificate : PowerShellCommandBase, IPowerShellCommand
    {
        public ExportSAMLEncryptionCertificate(AuthenticationService authService, string filePath)
        {
            CommandText = "Export-STFSamlEncryptionCertificate";
            Parameters.Add("AuthenticationService", authService);
            Parameters.Add("FilePath", filePath);
        }

        /// <summary>
        /// Assigned once in the constructor; the private setter keeps it fixed afterwards.
        /// </summary>
        public string CommandText { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            // we don't get any results from the cmdlet which is what is expected
        }
    }
}
