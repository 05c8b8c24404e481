using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Models;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Commands
{
    /// <summary>
    /// Read the account self service settings of the authentication service at the IIS site
    /// </summary>
    public class GetAccountSelfServiceDataModelCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAccountSelfServiceDataModelCommand(IISSiteDetails iisSiteDetails)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public string CommandText => "Get-DSAccountSelfService";
        public AccountSelfServiceDataModel DataModel { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            DataModel = new AccountSelfServiceDataModel();
            if (!PowerShellObjectUtils.HasResult(results))
                return;
            DataModel.AllowAlwaysChangePassword = PowerShellObjectUtils.GetBoolMemberValue(results[0], "AllowAlwaysChangePassword");
        }
    }

    /// <summary>
    /// Run the named account self service method cmdlet of the module on the IIS site
    /// </summary>
    public class RunSetAccountSelfServiceMethodCommand : PowerShellCommandNoResultBase
    {
        public RunSetAccountSelfServiceMethodCommand(IISSiteDetails iisSiteDetails, string commandText)
        {
            CommandText = commandText;
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }
    }

    /// <summary>
    /// Enable or disable password reset and account unlock on the IIS site
    /// </summary>
    public class SetAccountSelfServicePolicyCommand : PowerShellCommandNoResultBase
    {
        public SetAccountSelfServicePolicyCommand(IISSiteDetails iisSiteDetails, bool allowResetPassword, bool allowUnlockAccount)
        {
            CommandText = "Set-DSAccountSelfServicePolicy";
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("AllowResetPassword", allowResetPassword);
            Parameters.Add("AllowUnlockAccount", allowUnlockAccount);
        }
    }
}
