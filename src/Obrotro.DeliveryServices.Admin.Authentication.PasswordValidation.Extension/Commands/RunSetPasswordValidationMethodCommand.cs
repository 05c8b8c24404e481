// The admin console's command that sets the password validation method of a site's authentication
// service: runs the given script command on the site's id and virtual path.
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Commands
{
    [Localizable(false)]
    public class RunSetPasswordValidationMethodCommand : PowerShellCommandNoResultBase
    {
        public RunSetPasswordValidationMethodCommand(IISSiteDetails iisSiteDetails, string commandText)
        {
            CommandText = commandText;
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }
    }
}
