/*
 * Builds a no-result command that adds a gateway through Add-DSGlobalV9Gateway by mapping each
 * GatewayDTO field to a named parameter. Apart from the cmdlet name, it is identical to the V10
 * command.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddV9GatewayCommand : PowerShellCommandNoResultBase
    {
        public AddV9GatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Add-DSGlobalV9Gateway";
            Parameters.Add("Id", gateway.ID);
            Parameters.Add("Name", gateway.Name);
            Parameters.Add("Address", gateway.Address);
            Parameters.Add("IsDefault", gateway.Default);
            Parameters.Add("CallbackUrl", gateway.CallbackURL);
            Parameters.Add("SessionReliability", gateway.SessionReliability);
            Parameters.Add("RequestTicketTwoSTA", gateway.RequestTicketTwoSTA);
            // The STA URL collection goes out under the name SecureTicketAuthorityObjs, and
            // Default, StasUseLoadBalancing and StaBypassDuration are renamed in the same way.
            Parameters.Add("SecureTicketAuthorityObjs", gateway.SecureTicketAuthorityURLs);
            // Logon and SmartCardFallback are turned into text with ToString, and the rest pass
            // unchanged.
            Parameters.Add("Logon", gateway.Logon.ToString());
            Parameters.Add("SmartCardFallback", gateway.SmartCardFallback.ToString());
            Parameters.Add("IPAddress", gateway.IPAddress);
            Parameters.Add("AreStaServersLoadBalanced", gateway.StasUseLoadBalancing);
            Parameters.Add("FailedStaBypassDuration", gateway.StaBypassDuration);
        }
    }
}
