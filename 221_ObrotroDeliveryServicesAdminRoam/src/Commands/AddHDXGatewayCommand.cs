/*
 * Builds a PowerShell command that adds a global HDX routing gateway. It copies the fields of a
 * gateway DTO into named cmdlet parameters and produces no result. A null gateway throws as soon
 * as its first property is read.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class AddHDXGatewayCommand : PowerShellCommandNoResultBase
    {
        public AddHDXGatewayCommand(GatewayDTO gateway)
            : base()
        {
            CommandText = @"Add-DSGlobalHDXRoutingGateway";

            Parameters.Add(@"Id", gateway.ID);
            Parameters.Add(@"Name", gateway.Name);

            // The secure ticket authority objects go in under a parameter name that differs from
            // the DTO property name. The same applies to load balancing on the next line.
            Parameters.Add(@"SecureTicketAuthorityObjs", gateway.SecureTicketAuthorityURLs);
            Parameters.Add(@"SessionReliability", gateway.SessionReliability);
            Parameters.Add(@"RequestTicketTwoSTA", gateway.RequestTicketTwoSTA);

            Parameters.Add(@"AreStaServersLoadBalanced", gateway.StasUseLoadBalancing);

            Parameters.Add(@"FailedStaBypassDuration", gateway.StaBypassDuration);

            Parameters.Add(@"Address", gateway.Address);
        }
    }
}
