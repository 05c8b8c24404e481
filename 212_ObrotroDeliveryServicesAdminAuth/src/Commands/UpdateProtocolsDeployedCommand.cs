/*
 * Runs Set-DSAuthenticationProtocolsDeployed for one site and parses the protocols it returns. The
 * constructor filters the given packages through IsSelectedAuthProtocol and projects their
 * ProtocolChoice values into a string array. SetResult passes the output to ProtocolsParser.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions;
    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class UpdateProtocolsDeployedCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateProtocolsDeployedCommand(IISSiteDetails authLocation, IList<Package> authProtocolsToBeDeployed)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            // Plain packages and unselected authentication packages are left out; for example,
            // three packages where only one authentication package has IsSelected set produce a
            // one-element array. The cast cannot fail because the filter passes only
            // AuthenticationPackage instances.
            string[] choicesOfSelectedAuthProtocols = authProtocolsToBeDeployed.Where(IsSelectedAuthProtocol).Select(p => ((AuthenticationPackage)p).ProtocolChoice).ToArray();
            Parameters.Add("Protocols", choicesOfSelectedAuthProtocols);
            Parameters.Add("ForceEnable", false); // Always false.
        }

        public string CommandText
        {
            get
            {
                return "Set-DSAuthenticationProtocolsDeployed";
            }
        }

        public IList<AuthenticationProtocol> Protocols { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            // Null or empty results give an empty list instead of null. Otherwise the protocols
            // come back sorted by DisplayOrder.
            Protocols = results != null && results.HasResult() ? ProtocolsParser.Parse(results.ToArray()) : new List<AuthenticationProtocol>();
        }

        private bool IsSelectedAuthProtocol(Package package)
        {
            var authPackage = package as AuthenticationPackage;
            if(authPackage == null)
            {
                return false;
            }

            bool isSelected = authPackage.IsSelected;
            return isSelected;
        }
    }
}
