using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Commands
{
    /// <summary>
    /// A command object encapsulating the &quot;Update-DSGallaVikGateways&quot; command.  Used for running the command through the DirectPowerShell abstraction.
    /// </summary>
    [Localizable(false)]
    public class UpdateGatewaysCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// The site id and virtual path together select the authentication site to update. The
        /// gateway list is passed as a single parameter.
        /// </summary>
        public UpdateGatewaysCommand(IISSiteDetails authLocation, List<GatewayDTO> gateways)
        {
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            Parameters.Add("Gateways", gateways);
        }

        #region IPowerShellCommand Members

        /// <summary>
        /// Gets the command as text.
        /// </summary>
        /// <value>The command text.</value>
        public string CommandText
        {
            // Must match the cmdlet name that the PowerShell snap-in exposes.
            get { return "Update-DSGallaVikGateways"; }
        }


        /// <summary>
        /// The command produces no output, so any returned objects are ignored.
        /// </summary>
        public void SetResult(Collection<PSObject> notUsed)
        {
            // No result expected
        }
        #endregion
    }
}
