/*
 * Runs Update-DSWebReceiverHTML5Config on one site, forwarding an HTML5 setting, two per-platform
 * strings and three booleans unchanged. SetResult discards the output.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class UpdateHTML5ConfigCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateHTML5ConfigCommand(IISSiteDetails receiverSiteDetails, string html5Setting, string win32, string macOS, bool updateAtLogin, bool singleTabLaunch, bool enabledHDX)
        {
            this.BuildParameters(receiverSiteDetails, html5Setting, win32, macOS, updateAtLogin, singleTabLaunch, enabledHDX);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails, string html5Setting, string win32, string macOS, bool updateAtLogin, bool singleTabLaunch, bool enabledHDX)
        {
            this.Parameters.Add("SiteId", receiverSiteDetails.Id);
            this.Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
            // Parameter names differ from the constructor's arguments: html5Setting is sent as
            // HTML5Set, win32 as Win32 and macOS as MacOS. The strings pass through without
            // checks, so null values reach the cmdlet as null.
            this.Parameters.Add("HTML5Set", html5Setting);
            this.Parameters.Add("Win32", win32);
            this.Parameters.Add("MacOS", macOS);
            // The three booleans are always added, so false is sent explicitly rather than
            // omitted.
            this.Parameters.Add("UpdateAtLogin", updateAtLogin);
            this.Parameters.Add("SingleTabLaunch", singleTabLaunch);
            this.Parameters.Add("EnabledHDX", enabledHDX);
        }
        
        public string CommandText
        {
            get { return "Update-DSWebReceiverHTML5Config"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
