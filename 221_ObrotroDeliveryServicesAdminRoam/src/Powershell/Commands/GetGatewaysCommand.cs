/*
 * Fetches the global gateway list through a PowerShell cmdlet and converts each returned gateway
 * with Utilities.ExtractGateway. The includeHDXGateways flag is both sent to the cmdlet and kept
 * in a field, so the converted list is filtered again locally.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [System.ComponentModel.Localizable(false)]
    public class GetGatewaysCommand : PowerShellCommandWithResultBase
    {
        private readonly bool includeHDXGateways;

        public GetGatewaysCommand(bool includeHDXGateways = false)
            : base()
        {
            this.includeHDXGateways = includeHDXGateways;

            CommandText = @"Get-DSGlobalGateways";
            
            Parameters.Add(@"includeHDXGateway", includeHDXGateways);

            Gateways = new List<GatewayDTO>();
        }

        public List<GatewayDTO> Gateways { get; private set; }
        
        protected override void ExtractResult (PSObject result)
        {
            // Gateways are appended rather than replaced, so extracting more than once accumulates
            // entries in the same list.
            Gateways.AddRange(
                       result.GetValues<PSObject>("Gateways").Select(Utilities.ExtractGateway).Where(isCorrectGatewayType));
        }

        private bool isCorrectGatewayType(GatewayDTO arg)
        {
            // With the flag false, gateways whose logon is UsedForHDXOnly are dropped; with it
            // true, every gateway is kept.
            return this.includeHDXGateways || (arg.Logon != LogonType.UsedForHDXOnly);
        }
    }
}
