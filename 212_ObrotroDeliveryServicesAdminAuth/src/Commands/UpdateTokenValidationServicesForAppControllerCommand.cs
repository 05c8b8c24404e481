/*
 * Runs Update-DSTvsForAppController for one site, passing a list of audience strings built from
 * the given host URIs, and ignores the output.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class UpdateTokenValidationServicesForAppControllerCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateTokenValidationServicesForAppControllerCommand(IISSiteDetails authLocation, IEnumerable<Uri> appControllerHosts)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            // The audiences are computed here, at construction, so later changes to the hosts
            // sequence do not reach the command.
            Parameters.Add("AppControllerHosts", GetAudiences(appControllerHosts));
        }

        public string CommandText
        {
            get
            {
                return "Update-DSTvsForAppController";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // intentionally blank
        }

        private static IList<string> GetAudiences(IEnumerable<Uri> appControllerHosts)
        {
            return appControllerHosts.Select(host => string.Format("{0}{1}{2}", host.Scheme, Uri.SchemeDelimiter, host.Authority)).ToList();
        }
    }
}
