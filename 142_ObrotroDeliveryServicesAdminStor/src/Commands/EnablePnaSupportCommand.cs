/*
 * Sets up Enable-DSPnaSupport for one store, passing whether users may change passwords and which
 * logon method to use. Its output is discarded.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class EnablePnaSupportCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Constructors
        public EnablePnaSupportCommand(IISSiteDetails storeSiteDetails, bool allowUserPasswordChange, bool anonymous)
        {
            Parameters.Add("siteId", storeSiteDetails.Id);
            Parameters.Add("virtualPath", storeSiteDetails.VirtualPath);
            Parameters.Add("allowUserPasswordChange", allowUserPasswordChange);
            // The flag becomes a string: true gives "anonymous" and false gives "prompt", so the
            // cmdlet receives exactly one of these two values.
            Parameters.Add("logonMethod", anonymous ? "anonymous" : "prompt");
        }
        #endregion

        #region Instance methods

        public string CommandText
        {
            get { return "Enable-DSPnaSupport"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> results)
        {
        }

        #endregion
    }
}
