/*
 * Builds a Set-DSWebReceiverAuthenticationMethods request for one IIS site and rewrites the chosen
 * authentication method names before they go into Parameters. The constructor passes the caller's
 * list through FromCustomFormsToExplicitForms, so the cmdlet receives ExplicitForms wherever
 * CustomForms was chosen. SetResult ignores results.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    [Localizable(false)]
    public class SetAuthenticationMethodsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        private const string ExplicitFormsProtocolChoice = "ExplicitForms";
        private const string CustomFormsProtocolChoice = "CustomForms";

        public SetAuthenticationMethodsCommand(IISSiteDetails iisSiteDetails, List<string> authenticationMethods)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("AuthenticationMethods", FromCustomFormsToExplicitForms(authenticationMethods));
        }

        public string CommandText { get { return "Set-DSWebReceiverAuthenticationMethods"; } }

        public void SetResult(Collection<PSObject> results)
        {
           //No need to set any result
        }

        /// <summary>
        /// Works on a copy, so the caller's list is left as it was, and a null list makes the List
        /// constructor throw. For example, [CustomForms, X] becomes [X, ExplicitForms], and
        /// [ExplicitForms, CustomForms] becomes [ExplicitForms] with no duplicate.
        /// </summary>
        private static List<string> FromCustomFormsToExplicitForms(List<string> authenticationProtocolChoices)
        {
            var hackedAuthenticationProtocolChoices = new List<string>(authenticationProtocolChoices);
            if (hackedAuthenticationProtocolChoices.Contains(CustomFormsProtocolChoice))
            {
                // Remove drops only the first match, so a list that holds CustomForms twice keeps
                // one copy.
                hackedAuthenticationProtocolChoices.Remove(CustomFormsProtocolChoice);
                if(!hackedAuthenticationProtocolChoices.Contains(ExplicitFormsProtocolChoice))
                {
                    hackedAuthenticationProtocolChoices.Add(ExplicitFormsProtocolChoice);
                }
            }

            return hackedAuthenticationProtocolChoices;
        }

    }
}
