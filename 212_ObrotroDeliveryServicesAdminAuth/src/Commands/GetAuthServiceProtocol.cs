/*
 * Runs Get-STFAuthenticationServiceProtocol for one authentication service and gathers each
 * returned AuthenticationProtocolChoice into ProtocolChoices. The list starts empty in the
 * constructor. SetResult only appends, so a second call adds duplicates. The public setter lets
 * callers replace the list, including with null, which would make SetResult throw.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAuthServiceProtocol : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAuthServiceProtocol(AuthenticationService authenticationService)
        {
            ProtocolChoices = new List<AuthenticationProtocolChoice>();
            Parameters.Add("AuthenticationService", authenticationService);
        }

        public string CommandText
        {
            get { return "Get-STFAuthenticationServiceProtocol"; }
        }

        public IList<AuthenticationProtocolChoice> ProtocolChoices { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (PowerShellObjectUtils.HasResult(results))
            {
                foreach (var result in results)
                {
                    // Direct cast; any other BaseObject type throws InvalidCastException.
                    ProtocolChoices.Add((AuthenticationProtocolChoice) result.BaseObject);
                }
            }
        }
    }
}
