// The admin console's server group operations, run through the cluster configuration script
// module (implemented by ClusterConfigurationBL, 009).
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces
{
    public interface IClusterConfigurationBL
    {
        bool StartJoinService();
        ClusterPasscodeResponse GetLocalPasscode();
        ClusterResponse InitiateClusterJoin(string authorizerHostname, string passcode);
        ClusterJoinResponse GetLocalJoinServiceStatus();
        void StopJoinService();
        ClusterNodeSummary GetSummary();
        void AddClusterMember(ExtendedServerInfo joining);
        void RemoveClusterMember(string serverHostname);
        string GetClusterMemberCertificateThumbprint(ServerInfo serverInfo);
        int GetClusterMembersCount();
        List<string> GetClusterMembersName();
        Dictionary<string, Version> GetClusterMemberVersions();
        List<string> GetClusterMembersWithVersionsOlderThan(Version olderThanVersion);
        bool ClusterMembersWithVersionsOlderThanLocalServer();
        void SetNewClusterEnvironment(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId);
        void RemoveClusterEnvironment();
        void UpdateHostBaseUrl(string newHostBaseUrl);
        bool GetClusterUpgradeStatus();
    }
}
