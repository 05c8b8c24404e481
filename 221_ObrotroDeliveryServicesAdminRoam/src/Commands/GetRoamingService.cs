/*
 * Runs the roaming service cmdlet and keeps the returned object as a strongly typed RoamingService
 * for callers to read afterwards.
 */
namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
    using Obrotro.StoreFront.Model.Roaming;

    [System.ComponentModel.Localizable(false)]
    public class GetRoamingService : PowerShellCommandWithResultBase
    {
        public GetRoamingService()
            : base()
        {
            CommandText = "Get-STFRoamingService";
        }

        public RoamingService RoamingService { get; private set; }
        
        protected override void ExtractResult(PSObject psObject)
        {
            // The direct cast throws InvalidCastException if the base object is not a
            // RoamingService.
            RoamingService = (RoamingService)psObject.BaseObject;
        }
    }
}
