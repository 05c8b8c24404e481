/*
 * Builds an Update-DSProtocolsEnabled call that sets one Enabled value for every listed protocol
 * choice at one site. It extends PowerShellCommandNoResultBase and assigns CommandText in the
 * constructor.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.IIS;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class UpdateProtocolsEnabledCommand : PowerShellCommandNoResultBase
    {
        public UpdateProtocolsEnabledCommand(IISSiteDetails authLocation, IEnumerable<string> protocolChoices, bool enabled)
        {
            CommandText = "Update-DSProtocolsEnabled";
            Parameters.Add("SiteId", authLocation.Id);
            Parameters.Add("VirtualPath", authLocation.VirtualPath);
            // Materialized into a list, so the parameter holds the choices as they are at
            // construction even if protocolChoices is a lazy sequence.
            Parameters.Add("Protocols", protocolChoices.ToList());
            Parameters.Add("Enabled", enabled);
        }
    }
}
