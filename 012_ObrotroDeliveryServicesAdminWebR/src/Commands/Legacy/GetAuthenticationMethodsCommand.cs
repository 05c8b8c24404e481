/*
 * Runs Get-DSWebReceiverAuthenticationMethods for one site. Every returned object is turned into a
 * string with ToString and appended to AuthenticationMethods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    [Localizable(false)]
    public class GetAuthenticationMethodsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Only appended to, never cleared. Running the same instance twice leaves both runs'
        /// methods in the list, duplicates included.
        /// </summary>
        public List<string> AuthenticationMethods { get; private set; }
        
        public GetAuthenticationMethodsCommand(IISSiteDetails iisSiteDetails)
        {
            AuthenticationMethods = new List<string>();

            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Get-DSWebReceiverAuthenticationMethods"; }
        }
        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            foreach (var result in results)
            {
                // The whole result object is converted, not a named member, so a plain string
                // result is stored as that string.
                AuthenticationMethods.Add(result.ToString());
            }
        }
    }
}
