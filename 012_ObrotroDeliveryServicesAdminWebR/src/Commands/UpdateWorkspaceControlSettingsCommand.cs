/*
 * Sends a site's workspace control settings to Update-DSWorkspaceControlSettings. The site id, the
 * virtual path and four booleans pass through unchanged, while the LogoffAction enum is turned
 * into text. SetResult ignores results.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class UpdateWorkspaceControlSettingsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateWorkspaceControlSettingsCommand(IISSiteDetails iisSiteDetails, bool isEnabled, bool autoReconnectAtLogon, LogoffAction logoffAction, bool showReconnectButton, bool showDisconnectButton)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("IsWorkspaceControlEnabled", isEnabled);
            Parameters.Add("AutoReconnectAtLogon", autoReconnectAtLogon);
            // The action is sent as its lower-cased enum name, so DoNothing goes out as
            // "donothing". ToLogoffAction in SiteSummaryCommandBase matches case-insensitively and
            // reads it back as DoNothing.
            Parameters.Add("LogoffAction", logoffAction.ToString().ToLowerInvariant());
            Parameters.Add("ShowReconnectButton", showReconnectButton);
            Parameters.Add("ShowDisconnectButton", showDisconnectButton);
        }

        public string CommandText { get { return "Update-DSWorkspaceControlSettings"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //No need to set result
        }
    }
}
