/*
 * Runs Get-DSWebReceiverAuthenticationMethodsConfiguredIndependently and records the string form
 * of every returned object, in order, in AuthenticationMethodsConfiguredIndependently.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    [Localizable(false)]
    public class GetAuthenticationMethodsConfiguredIndependentlyCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public List<string> AuthenticationMethodsConfiguredIndependently { get; private set; }

        /// <summary>
        /// No parameters are added, so this cmdlet runs without the site id and virtual path that
        /// the per-site commands send.
        /// </summary>
        public GetAuthenticationMethodsConfiguredIndependentlyCommand()
        {
            AuthenticationMethodsConfiguredIndependently = new List<string>();
        }

        public string CommandText
        {
            get { return "Get-DSWebReceiverAuthenticationMethodsConfiguredIndependently"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            foreach (var result in results)
            {
                // Appends without clearing, so a second SetResult on the same instance adds its
                // entries after the first run's.
                AuthenticationMethodsConfiguredIndependently.Add(result.ToString());
            }
        }
    }
}
