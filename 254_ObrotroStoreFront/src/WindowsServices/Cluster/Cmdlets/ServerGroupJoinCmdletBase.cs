/*
 * Base class for server group join cmdlets. At construction it records whether this server already
 * has a cluster id and creates the cluster service client. Because that client throws off-domain,
 * every derived cmdlet fails to construct on a non-domain host. IsCompleteState sorts join
 * statuses into finished and unfinished.
 */
using System;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WindowsServices.Cluster.Cmdlets
{
    public class ServerGroupJoinCmdletBase : SDKInstallCmdletBase
    {
        protected const string Noun = "ServerGroupJoin";

        protected ClusterServiceManagement ClusterServiceManagement { get; private set; }

        protected bool ExistingClusterMember { get; private set; }

        public ServerGroupJoinCmdletBase()
        {
            ExistingClusterMember = FrameworkManagement.GetClusterId() != Guid.Empty;
            ClusterServiceManagement = new ClusterServiceManagement();
        }

        /// <summary>
        /// Five statuses are terminal: Completed and the four failure outcomes. Every other value,
        /// including any added to the enum later, is treated as still in progress.
        /// </summary>
        protected static bool IsCompleteState(ClusterJoinStatus status)
        {
            switch (status)
            {
                case ClusterJoinStatus.Completed:
                case ClusterJoinStatus.Failed:
                case ClusterJoinStatus.JoinError:
                case ClusterJoinStatus.JoinDisallowed:
                case ClusterJoinStatus.JoinVersionMismatch:
                    return true;
            }

            return false;
        }


    }
}
