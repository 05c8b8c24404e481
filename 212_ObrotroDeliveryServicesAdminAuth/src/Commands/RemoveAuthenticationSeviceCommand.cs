/*
 * Wraps the Remove-DSAuthenticationService cmdlet for one site and virtual path. The constructor
 * builds the SiteId and VirtualPath parameters from the site details, and SetResult ignores the
 * output.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class RemoveAuthenticationSeviceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveAuthenticationSeviceCommand(IISSiteDetails authLocation)
        {
            BuildParameters(authLocation);
        }

        /// <summary>
        /// authLocation must be non-null, because both values are read from it while the command is
        /// being constructed.
        /// </summary>
        private void BuildParameters(IISSiteDetails authLocation)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
        }

        public string CommandText
        {
            get
            {
                return "Remove-DSAuthenticationService";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // nothing to do here
        }
    }
}
