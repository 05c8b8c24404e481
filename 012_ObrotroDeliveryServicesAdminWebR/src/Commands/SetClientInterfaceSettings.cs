using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    /// <summary>
    /// Sets the client interface of one site under the names the site summary reads them back by.
    /// </summary>
    public class SetClientInterfaceSettings : PowerShellCommandBase, IPowerShellCommand
    {
        public SetClientInterfaceSettings(IISSiteDetails iisSiteDetails, bool autoLaunchDesktop, bool desktopViewer, bool nativeConfig, ViewOption viewOption, DefaultView defaultView, int multiClickTimeout)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("AutoLaunchDesktop", autoLaunchDesktop);
            Parameters.Add("ShowDesktopsViewer", desktopViewer);
            Parameters.Add("NativeConfig", nativeConfig);
            Parameters.Add("ShowApps", viewOption != ViewOption.Desktops);
            Parameters.Add("ShowDesktops", viewOption != ViewOption.Apps);
            Parameters.Add("DefaultView", defaultView.ToString());
            Parameters.Add("MultiClickTimeout", multiClickTimeout);
        }

        public string CommandText { get { return "Set-DSClientInterfaceSettings"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //This command does not return a result.
        }
    }
}
