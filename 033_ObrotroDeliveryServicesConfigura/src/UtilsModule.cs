/*
 * Describes the Utils PowerShell module, loaded from UtilsModule.psm1 in the management cmdlets
 * folder the caller passes; ConfigurationWriterBL registers it before removing servers from the
 * cluster.
 */
using System.IO;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    internal class UtilsModule : PowerShellModule
    {
        public UtilsModule(ICommandRunnerFactory commandRunnerFactory, string managmentCmdletsLocation) : base(commandRunnerFactory)
        {
            ModuleFile = Path.Combine(managmentCmdletsLocation, "UtilsModule.psm1");
            Name = "Utils";
        }
    }
}
