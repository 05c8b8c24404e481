/*
 * Builds a no-result command that adds a gateway through Add-DSGlobalV10Gateway by mapping each
 * GatewayDTO field to a named parameter. The parameter set matches the V9 command, and only the
 * cmdlet name differs.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class AddV10GatewayCommand : PowerShellCommandNoResultBase
    {
        public AddV10GatewayCommand(GatewayDTO gateway)
        {
            CommandText = "Add-DSGlobalV10Gateway";
            // Some parameter names differ from the DTO members: Default goes as IsDefault,
            // StasUseLoadBalancing as AreStaServersLoadBalanced and StaBypassDuration as
            // FailedStaBypassDuration.
            Parameters.Add("Id", gateway.ID);
            Parameters.Add("Name", gateway.Name);
            Parameters.Add("Address", gateway.Address);
            Parameters.Add("IsDefault", gateway.Default);
            Parameters.Add("CallbackUrl", gateway.CallbackURL);
            Parameters.Add("SessionReliability", gateway.SessionReliability);
            Parameters.Add("RequestTicketTwoSTA", gateway.RequestTicketTwoSTA);
            Parameters.Add("SecureTicketAuthorityObjs", gateway.SecureTicketAuthorityURLs);
            // Logon and SmartCardFallback are sent as their ToString text, and every other value
            // passes as is.
            Parameters.Add("Logon", gateway.Logon.ToString());
            Parameters.Add("SmartCardFallback", gateway.SmartCardFallback.ToString());
            Parameters.Add("IPAddress", gateway.IPAddress);
            Parameters.Add("AreStaServersLoadBalanced", gateway.StasUseLoadBalancing);
            Parameters.Add("FailedStaBypassDuration", gateway.StaBypassDuration);
        }
    }
}
