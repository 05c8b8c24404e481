/*
 * Defines two PowerShell modules: the service module, loaded from a relative Cmdlets path, and the
 * admin module, loaded from a management cmdlets folder given by the caller.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    internal class ConfigurationReplicationModule : PowerShellModule
    {
        public ConfigurationReplicationModule(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            // No folder is combined in here, unlike the admin module, so this path stays relative.
            ModuleFile = "Cmdlets\\ConfigurationReplicationServiceModule.psm1";
            Name = "ConfigurationReplication";
        }
    }

    internal class ConfigurationReplicationAdminModule : PowerShellModule
    {
        public ConfigurationReplicationAdminModule(ICommandRunnerFactory commandRunnerFactory, string managmentCmdletsLocation) : base(commandRunnerFactory)
        {
            var path = System.IO.Path.Combine(managmentCmdletsLocation, "ConfigurationReplicationModule.psm1");
            ModuleFile = path;
            Name = "ConfigurationReplicationAdmin";
        }
    }
}
