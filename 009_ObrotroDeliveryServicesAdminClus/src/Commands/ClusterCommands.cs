using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    /// <summary>
    /// Start the cluster joining service; the result tells whether it runs
    /// </summary>
    public class StartClusterJoinServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText => "Start-DSClusterJoinService";
        public bool IsServiceRunning { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
                return;
            IsServiceRunning = PowerShellObjectUtils.GetBoolMemberValue(results[0], "IsServiceRunning");
        }
    }

    /// <summary>
    /// Retrieve the passcode a joining server must present to this one
    /// </summary>
    public class GetClusterJoinServicePasscodeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText => "Get-DSClusterJoinServicePasscode";
        public ClusterPasscodeResponse Response { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
                return;
            Response = PowerShellObjectUtils.UnwrapIfRequired<ClusterPasscodeResponse>(PowerShellObjectUtils.GetMemberValue(results[0], "Response"));
        }
    }

    /// <summary>
    /// Read the members of the cluster, one result object (Hostname, MachineName, SyncStatus) each
    /// </summary>
    public class GetClusterSummary : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText => "Get-DSClusterSummary";
        public ClusterNodeSummary Summary { get; private set; }

        public void SetResult(Collection<PSObject> results)
        {
            Summary = new ClusterNodeSummary();
            if (!PowerShellObjectUtils.HasResult(results))
                return;
            foreach (var psObject in results)
            {
                var member = new ClusterMember
                {
                    ServerInfo = new ServerInfo(psObject.GetStringValue("MachineName"), psObject.GetStringValue("Hostname"))
                };
                if (psObject.ContainsMember("SyncStatus"))
                    member.SyncStatus = PowerShellObjectUtils.GetEnumValue<SynchronizationStatus>(psObject, "SyncStatus");
                Summary.Members.Add(member);
            }
        }
    }

    public class RemoveClusterMemberCommand : PowerShellCommandNoResultBase
    {
        public RemoveClusterMemberCommand(string serverHostname)
        {
            CommandText = "Remove-DSClusterMember";
            Parameters.Add("hostName", serverHostname);
        }
    }

    public class GetClusterMemberCertificateThumbprintCommand : PowerShellCommandWithResultBase
    {
        public GetClusterMemberCertificateThumbprintCommand(ServerInfo serverInfo)
        {
            CommandText = "Get-DSClusterMemberCertificateThumbprint";
            Parameters.Add("hostName", serverInfo.Hostname);
            Parameters.Add("serverName", serverInfo.MachineName);
        }

        public string CertificateThumbprint { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            CertificateThumbprint = PowerShellObjectUtils.GetStringMemberValue(result, "CertificateThumbprint");
        }
    }

    public class GetClusterMembersCountCommand : PowerShellCommandWithResultBase
    {
        public GetClusterMembersCountCommand()
        {
            CommandText = "Get-DSClusterMembersCount";
        }

        public int MembersCount { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            MembersCount = PowerShellObjectUtils.GetIntMemberValue(result, "MembersCount");
        }
    }

    /// <summary>
    /// Host names of the cluster members, one result object each
    /// </summary>
    public class GetClusterMembersNameCommand : PowerShellCommandWithResultsBase
    {
        public GetClusterMembersNameCommand()
        {
            CommandText = "Get-DSClusterMembersName";
        }

        public List<string> HostNames { get; } = new List<string>();

        protected override void ExtractResults(Collection<PSObject> results)
        {
            foreach (var psObject in results)
            {
                HostNames.Add(PowerShellObjectUtils.GetStringMemberValue(psObject, "Hostname"));
            }
        }
    }

    public class SetNewClusterEnvironmentCommand : PowerShellCommandNoResultBase
    {
        public SetNewClusterEnvironmentCommand(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId)
        {
            CommandText = "Set-DSNewClusterEnvironment";
            Parameters.Add("hostBaseUrl", hostBaseUrl);
            Parameters.Add("hostName", serverInfo.Hostname);
            Parameters.Add("serverName", serverInfo.MachineName);
            Parameters.Add("siteId", iisSiteId);
        }
    }

    public class RemoveClusterEnvironmentCommand : PowerShellCommandNoResultBase
    {
        public RemoveClusterEnvironmentCommand()
        {
            CommandText = "Remove-DSClusterEnvironment";
        }
    }

    /// <summary>
    /// Push this server's configuration to the other members
    /// </summary>
    public class StartClusterConfigurationUpdate : PowerShellCommandNoResultBase
    {
        public StartClusterConfigurationUpdate()
        {
            CommandText = "Start-DSClusterConfigurationUpdate";
        }
    }

    /// <summary>
    /// Read this server's replication state, returned as a SynchronisationState
    /// </summary>
    public class GetClusterConfigurationUpdateState : PowerShellCommandWithResultBase
    {
        public GetClusterConfigurationUpdateState()
        {
            CommandText = "Get-DSClusterConfigurationUpdateState";
        }

        public SynchronisationState State { get; private set; }

        protected override void ExtractResult(PSObject result)
        {
            State = PowerShellObjectUtils.UnwrapIfRequired<SynchronisationState>(result);
        }
    }

    /// <summary>
    /// Read one member's replication state
    /// </summary>
    public class GetClusterMemberConfigurationUpdateState : GetClusterConfigurationUpdateState
    {
        public GetClusterMemberConfigurationUpdateState(string clusterMemberHostname)
        {
            CommandText = "Get-DSClusterMemberConfigurationUpdateState";
            Parameters.Add("hostName", clusterMemberHostname);
        }
    }
}
