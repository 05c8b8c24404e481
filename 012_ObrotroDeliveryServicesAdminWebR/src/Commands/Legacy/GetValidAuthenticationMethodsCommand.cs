/*
 * Runs Get-DSWebReceiverValidAuthenticationMethods with no site parameters and adds the ToString
 * form of each returned object to ValidAuthenticationMethods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    [Localizable(false)]
    public class GetValidAuthenticationMethodsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public List<string> ValidAuthenticationMethods { get; private set; }

        public GetValidAuthenticationMethodsCommand()
        {
            // Set once here and never replaced, so the list is empty rather than null when there
            // is no output.
            ValidAuthenticationMethods = new List<string>();
        }

        public string CommandText
        {
            get { return "Get-DSWebReceiverValidAuthenticationMethods"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            foreach (var result in results)
            {
                // Appends without clearing, so a repeated SetResult on one instance adds
                // duplicates.
                ValidAuthenticationMethods.Add(result.ToString());
            }
        }
    }
}
