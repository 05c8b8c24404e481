/*
 * Wraps the Install-DSAuthenticationService cmdlet as a command object. The constructor copies the
 * friendly name, site id and virtual path from the site details of the given creation info into
 * named parameters, CommandText supplies the cmdlet name, and SetResult ignores any output.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions;
    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class CreateAuthenticationServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Kept after construction, though only its IISSiteDetails are read in this class.
        /// </summary>
        protected CreateAuthenticationSiteInfo CreateAuthenticationSiteInfo { get; set; }
        
        public CreateAuthenticationServiceCommand(CreateAuthenticationSiteInfo createAuthenticationSiteInfo)
        {
            this.CreateAuthenticationSiteInfo = createAuthenticationSiteInfo;
            // The argument and its IISSiteDetails must both be non-null, because they are
            // dereferenced here before any parameter is added.
            Parameters.Add("FriendlyName", this.CreateAuthenticationSiteInfo.IISSiteDetails.FriendlyName);
            Parameters.Add("SiteId", this.CreateAuthenticationSiteInfo.IISSiteDetails.Id);
            Parameters.Add("VirtualPath", this.CreateAuthenticationSiteInfo.IISSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get
            {
                return "Install-DSAuthenticationService";
            }
        }

        public void SetResult(Collection<PSObject> results)
        {
            //nothing to do here
        }
    }
}
