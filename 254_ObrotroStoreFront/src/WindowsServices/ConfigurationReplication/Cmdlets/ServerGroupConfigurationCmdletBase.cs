/*
 * Base class for configuration replication cmdlets. At construction it records whether this server
 * belongs to a server group and creates a replication service client aimed at localhost.
 * IsCompleteState defines which update statuses count as finished.
 */
using System;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WindowsServices.ConfigurationReplication.Cmdlets
{
    public class ServerGroupConfigurationCmdletBase : SDKInstallCmdletBase
    {
        protected const string Noun = "ServerGroupConfiguration";

        protected ConfigurationReplicationServiceManagement ConfigurationReplicationServiceManagement { get; private set; }

        protected bool ExistingClusterMember { get; private set; }

        public ServerGroupConfigurationCmdletBase()
        {
            ExistingClusterMember = FrameworkManagement.GetClusterId() != Guid.Empty;
            ConfigurationReplicationServiceManagement = new ConfigurationReplicationServiceManagement("localhost");
        }

        /// <summary>
        /// Complete, Errored and Faulted are terminal. Idle is not, so callers that treat Idle as
        /// an end state test for it separately.
        /// </summary>
        protected static bool IsCompleteState(UpdateStatus status)
        {
            return status == UpdateStatus.Complete
                   || status == UpdateStatus.Errored
                   || status == UpdateStatus.Faulted;
        }
    }
}
