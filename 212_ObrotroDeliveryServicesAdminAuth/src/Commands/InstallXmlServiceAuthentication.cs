/*
 * Command object for Install-DSXmlService. It binds an authentication service and a farm to the
 * cmdlet's AuthenticationService and Farm parameters.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class InstallXmlServiceAuthentication : PowerShellCommandBase, IPowerShellCommand
    {
        public InstallXmlServiceAuthentication(AuthenticationService authenticationService, Farms farm)
        {
            BuildParameters(authenticationService, farm);
        }

        private void BuildParameters(AuthenticationService authenticationService, Farms farm)
        {
            Parameters.Add("AuthenticationService", authenticationService);
            Parameters.Add("Farm", farm);
        }

        #region IPowerShellCommand Members

        public string CommandText
        {
            get { return "Install-DSXmlService"; }
        }

        /// <summary>
        /// Empty body: any objects the cmdlet emits are discarded.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }

        #endregion
    }
}
