/*
 * Writes one site's PasswordRequired flag with Update-DSGallaVikPasswordRequired.
 * GallaVikBL.SetPasswordRequired builds it from the site's id and virtual path.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Powershell.Commands
{
    [Localizable(false)]
    public class UpdatePasswordRequiredCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdatePasswordRequiredCommand(IISSiteDetails siteDetails, bool passwordRequired)
        {
            // Id and virtual path pick the site, in the same way as the read command.
            this.Parameters.Add("SiteId", siteDetails.Id);
            this.Parameters.Add("VirtualPath", siteDetails.VirtualPath);
            this.Parameters.Add("PasswordRequired", passwordRequired);
        }

        public String CommandText
        {
            get { return "Update-DSGallaVikPasswordRequired"; }
        }

        /// <summary>
        /// Results are ignored, so the caller gets no confirmation of the stored value.
        /// </summary>
        public void SetResult(Collection<PSObject> notUsed)
        {
        }
    }
}
