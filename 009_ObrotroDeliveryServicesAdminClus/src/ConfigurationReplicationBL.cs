/*
 * Wraps the configuration replication cmdlets the same way as the cluster module: each method
 * builds one command, runs it through a fresh runner from CommandRunnerFactory and, for the two
 * state queries, returns the State the command exposes. GetRemoteSynchronisationState takes a
 * member hostname. ClusterConfigurationBL.GetSummary calls it through IConfigurationReplicationBL
 * for each member.
 */
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;

using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell
{
    using ServiceStatus = ConfigurationReplication.Contract.ServiceStatus;

    public class ConfigurationReplicationBL : PowerShellModule, IConfigurationReplicationBL
    {
        public const string ConfigurationReplicationModule = "ConfigurationReplicationModule";

        public ConfigurationReplicationBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed ConfigurationReplicationBL");
            Name = ConfigurationReplicationModule;
            ModuleFile = @"Cmdlets\ConfigurationReplicationModule.psm1";
        }

        /// <summary>
        /// No result is read back from the command, so nothing is returned to the caller.
        /// </summary>
        public void PushConfigurationToCluster()
        {
            Logger.TraceInfo("Start cluster config update");
            var command = new StartClusterConfigurationUpdate();

            CommandRunnerFactory.Create().RunCommand(command);
        }

        /// <summary>
        /// The return type is the replication contract's ServiceStatus, picked out by the using
        /// alias declared inside the namespace.
        /// </summary>
        public ServiceStatus.SynchronisationState GetLocalSynchronisationState()
        {
            Logger.TraceInfo("Get local config update state");
            var command = new GetClusterConfigurationUpdateState();

            CommandRunnerFactory.Create().RunCommand(command);

            return command.State;
        }

        /// <summary>
        /// The hostname goes to the command's constructor. Exceptions are not caught here, so
        /// GetSummary relies on its own per-member catch.
        /// </summary>
        public ServiceStatus.SynchronisationState GetRemoteSynchronisationState(string clusterMemberHostname)
        {
            Logger.TraceInfo("Get cluster member config update state");
            var command = new GetClusterMemberConfigurationUpdateState(clusterMemberHostname);

            CommandRunnerFactory.Create().RunCommand(command);

            return command.State;
        }
        /// <summary>
        /// ClearClusterMemberCache runs Clear-DSClusterMemberDetailsCache, and its SetResult
        /// ignores any output.
        /// </summary>
        public void ClearLocalClusterMemberDetailsCache()
        {
            Logger.TraceInfo("Clear local cluster member details cache");
            var command = new ClearClusterMemberCache();

            CommandRunnerFactory.Create().RunCommand(command);
        }
    }
}
