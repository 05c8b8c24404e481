/*
 * Describes the ClusterConfiguration PowerShell module, whose script file
 * ClusterConfigurationModule.psm1 sits in the management cmdlets folder given by the caller.
 */
using System.IO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    internal class ClusterConfigurationModule : PowerShellModule
    {

        public ClusterConfigurationModule(ICommandRunnerFactory commandRunnerFactory, string managmentCmdletsLocation) : base(commandRunnerFactory)
        {
            // The folder and file name are joined, so a folder of D:\App\Cmdlets gives
            // D:\App\Cmdlets\ClusterConfigurationModule.psm1.
            ModuleFile = Path.Combine(managmentCmdletsLocation, "ClusterConfigurationModule.psm1");
            Name = "ClusterConfiguration";
        }
    }
}
