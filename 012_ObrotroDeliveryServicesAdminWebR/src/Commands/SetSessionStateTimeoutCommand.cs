/*
 * Builds a Set-DSSessionStateTimeout request for one IIS site from four timing values, each sent
 * unchanged under its own parameter name, and SetResult ignores results. On the read side,
 * CreateSummary reads SessionStateTimeout and CommunicationAttempts as ints and turns the
 * CommunicationTimeout time-span string into seconds.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class SetSessionStateTimeoutCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetSessionStateTimeoutCommand(IISSiteDetails iisSiteDetails, double intervalInMinutes, int commAttempts, double commTimeout, int loginFormTimeout)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("IntervalInMinutes", intervalInMinutes);
            Parameters.Add("CommunicationAttempts", commAttempts);
            Parameters.Add("CommunicationTimeout", commTimeout);
            Parameters.Add("LoginFormTimeout", loginFormTimeout);
        }

        public string CommandText { get { return "Set-DSSessionStateTimeout"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //This command does not return a result.
        }
    }
}
