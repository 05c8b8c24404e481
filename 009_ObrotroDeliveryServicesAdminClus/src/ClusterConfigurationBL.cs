/*
 * Exposes cluster administration operations: the join handshake, membership, version checks and
 * cluster environment setup. Each call builds one PowerShell command object, runs it through a
 * fresh runner from CommandRunnerFactory, and then reads the result property that the command's
 * SetResult fills. No state is kept between calls apart from the module name and script path set
 * in the constructor. GetSummary is the one method that combines sources: it takes the summary
 * from the cluster command, asks the resolved configuration replication service for each member's
 * sync state, then works out which member is the replication source and how well it is
 * synchronized. The version helpers log failures and return empty or false results instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell
{
    public class ClusterConfigurationBL : PowerShellModule, IClusterConfigurationBL
    {
        public const string ClusterConfigurationModule = "ClusterConfigModule";

        /// <summary>
        /// Name and ModuleFile tie this module to its name constant and to the .psm1 PowerShell
        /// module script under Cmdlets.
        /// </summary>
        public ClusterConfigurationBL(ICommandRunnerFactory commandRunnerFactory) : base(commandRunnerFactory)
        {
            Logger.TraceInfo("Constructed ClusterConfigurationBL");
            Name = ClusterConfigurationModule;
            ModuleFile = @"Cmdlets\ClusterConfigurationModule.psm1";
        }

        #region Cluster Join

        /// <summary>
        /// Returns the IsServiceRunning flag from the command after it has run.
        /// </summary>
        public bool StartJoinService()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::StartJoinService] Invoking command");

            var command = new StartClusterJoinServiceCommand();
            CommandRunnerFactory.Create().RunCommand(command);
            return command.IsServiceRunning;
        }

        public ClusterPasscodeResponse GetLocalPasscode()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::GetLocalPasscode] Invoking command");

            var command = new GetClusterJoinServicePasscodeCommand();
            CommandRunnerFactory.Create().RunCommand(command);
            return command.Response;
        }

        /// <summary>
        /// The authorizer hostname and passcode become the cmdlet parameters authorizerHostName and
        /// authorizerPasscode. Response is null when the cmdlet returns no objects, because
        /// SetResult then leaves it unset.
        /// </summary>
        public ClusterResponse InitiateClusterJoin(string authorizerHostname, string passcode)
        {
            Logger.TraceInfo("[ClusterConfigurationBL::InitiateClusterJoin] Invoking command");

            var command = new InitiateClusterJoinCommand(authorizerHostname, passcode);
            CommandRunnerFactory.Create().RunCommand(command);
            return command.Response;
        }

        /// <summary>
        /// Status is unwrapped from the cmdlet's Status member and stays null if the cmdlet
        /// returned no objects.
        /// </summary>
        public ClusterJoinResponse GetLocalJoinServiceStatus()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::GetLocalJoinServiceStatus] Invoking command");

            var command = new GetClusterJoinServiceStatusCommand();
            CommandRunnerFactory.Create().RunCommand(command);
            return command.Status;
        }

        public void StopJoinService()
        {
            Logger.TraceInfo("[ClusterConfigurationBL::StopJoinService] Invoking command");

            var command = new StopClusterJoinServiceCommand();
            CommandRunnerFactory.Create().RunCommand(command);
        }

        #endregion

        #region Cluster membership

        /// <summary>
        /// Returns the membership summary with each member's SyncState filled in, and marks the
        /// source member with IsSourceServer and a derived SyncStatus.
        /// </summary>
        public ClusterNodeSummary GetSummary()
        {
            Logger.TraceInfo("Retrieving cluster node summary.");

            ClusterNodeSummary summary;
            // A failure to read the summary itself is logged and rethrown, because nothing below
            // can run without it.
            try
            {
                var command = new GetClusterSummary();
                CommandRunnerFactory.Create().RunCommand(command);
                summary = command.Summary;
            }
            catch (Exception e)
            {
                Logger.TraceException(e, Resources.ClusterNodeDetails_ConfigRead_Error_Log);
                throw;
            }

            // Resolved once per call from the IoC container and reused for every member.
            var configurationReplicationBL = IoC.Resolve<Interfaces.IConfigurationReplicationBL>();

            // First pass fetches each member's remote sync state. A failure for one member does
            // not stop the others: its SyncState is set to null, and the logged message differs
            // when the exception text mentions access being denied.
            foreach (var clusterMember in summary.Members)
            {
                try
                {
                    clusterMember.SyncState = configurationReplicationBL.GetRemoteSynchronisationState(clusterMember.ServerInfo.Hostname);
                }
                catch (Exception e)
                {
                    if (e.ToString().Contains("Access is denied"))
                    {
                        Logger.LogException(e, Resources.ClusterNodeDetails_SyncInfo_AccessDeny_Error_Log);
                    }
                    else
                    {
                        Logger.LogException(e, Resources.ClusterNodeDetails_SyncInfo_Error_Log);
                    }

                    clusterMember.SyncState = null;
                }
            }

            // The second pass starts only after every state is fetched, because the source
            // member's status depends on all the other members' SyncState values.
            foreach (var clusterMember in summary.Members)
            {
                if (clusterMember.SyncState != null)
                {
                    // A member is the source server when the last source name in its own sync
                    // state matches its hostname, ignoring case.
                    clusterMember.IsSourceServer = clusterMember.ServerInfo.Hostname.Equals(clusterMember.SyncState.LastSourceServerName,
                        StringComparison.OrdinalIgnoreCase);
                    if (clusterMember.IsSourceServer)
                    {
                        string hostname = clusterMember.ServerInfo.Hostname;
                        // Counts members, the source itself included, that name this host as their
                        // last source and whose SyncStatus is already InSync. Members with a null
                        // SyncState never count, so one unreachable member keeps the source from
                        // being InSync.
                        var result = summary.Members.Where(m => m.SyncState != null && m.SyncState.LastSourceServerName.Equals(hostname, StringComparison.OrdinalIgnoreCase) && (m.SyncStatus == SynchronizationStatus.InSync)).ToList();

                        // Example with 4 members: 4 matches gives InSync, 0 gives Failed, and 2
                        // gives PartiallySynchronized.
                        if (result.Count == summary.Members.Count)
                        {
                            clusterMember.SyncStatus = SynchronizationStatus.InSync;

                        }
                        else if (result.Count == 0)
                        {
                            clusterMember.SyncStatus = SynchronizationStatus.Failed;
                        }
                        else
                        {
                            clusterMember.SyncStatus = SynchronizationStatus.PartiallySynchronized;
                        }

                    }
                }
            }

            return summary;
        }

        /// <summary>
        /// Passes the joining server's hostname, machine name and certificate thumbprint to
        /// Add-DSClusterMember.
        /// </summary>
        public void AddClusterMember(ExtendedServerInfo joining)
        {
            Logger.TraceInfo("Adding a Cluster Member.");
            CommandRunnerFactory.Create().RunCommand(new AddClusterMemberCommand(joining));
        }

        public void RemoveClusterMember(string serverHostname)
        {
            Logger.TraceInfo("Removing a Cluster Member.");
            CommandRunnerFactory.Create().RunCommand(new RemoveClusterMemberCommand(serverHostname));
        }

        public string GetClusterMemberCertificateThumbprint(ServerInfo serverInfo)
        {
            Logger.TraceInfo("Getting Thumbprint.");
            var command = new GetClusterMemberCertificateThumbprintCommand(serverInfo);
            CommandRunnerFactory.Create().RunCommand(command);
            return command.CertificateThumbprint;
        }

        #endregion

        public int GetClusterMembersCount()
        {
            Logger.TraceInfo("Getting No Of Cluster Members.");
            var command = new GetClusterMembersCountCommand();
            CommandRunnerFactory.Create().RunCommand(command);
            return command.MembersCount;
        }

        public List<string> GetClusterMembersName()
        {
            Logger.TraceInfo("Getting Cluster Members names.");
            var command = new GetClusterMembersNameCommand();
            CommandRunnerFactory.Create().RunCommand(command);
            return command.HostNames;
        }

        /// <summary>
        /// Returns null rather than an empty dictionary when the cmdlet returned no objects, since
        /// SetResult returns before creating ClusterHosts. Any exception is logged and yields an
        /// empty dictionary.
        /// </summary>
        public Dictionary<string, Version> GetClusterMemberVersions()
        {
            Logger.TraceInfo("Getting Cluster Member versions.");
            try
            {
                var command = new GetClusterMemberVersionsCommand();
                CommandRunnerFactory.Create().RunCommand(command);
                return command.ClusterHosts;
            }
            catch (Exception ex)
            {
                Logger.TraceError("Getting Cluster Member versions failed: {0}", ex);
                return new Dictionary<string, Version>();
            }
        }

        public List<string> GetClusterMembersWithVersionsOlderThan(Version olderThanVersion)
        {
            Logger.TraceInfo("ClusterConfigurationBL.GetClusterMembersWithVersionsOlderThan");
            try
            {
                var command = new GetClusterMemberVersionsCommand();
                CommandRunnerFactory.Create().RunCommand(command);
                // If ClusterHosts is null here, the enumeration throws, and the catch below
                // returns an empty list.
                foreach (var host in command.ClusterHosts)
                {
                    Logger.TraceInfo("ClusterConfigurationBL.GetClusterMembersWithVersionsOlderThan: {0} - {1}", host.Key, host.Value);
                }
                var unknownVersion = new Version(0, 0, 0, 0);
                return command.ClusterHosts
                    .Where((hst) => (hst.Value < olderThanVersion && hst.Value > unknownVersion))
                    .Select((hstRes) => hstRes.Key).ToList();
            }
            catch (Exception ex)
            {
                Logger.TraceError("ClusterConfigurationBL.GetClusterMembersWithVersionsOlderThan failed: {0}", ex);
                return new List<string>();
            }
        }

        /// <summary>
        /// Compares the members against FrameworkControllerBase.FrameworkVersion. Any failure is
        /// logged and reported as false, the same answer as having no older members.
        /// </summary>
        public bool ClusterMembersWithVersionsOlderThanLocalServer()
        {
            Logger.TraceInfo("ClusterConfigurationBL.ClusterMembersWithVersionsOlderThanLocalServer");
            try
            {
                var localVersion = FrameworkControllerBase.FrameworkVersion;
                Logger.TraceInfo("ClusterConfigurationBL.ClusterMembersWithVersionsOlderThanLocalServer: localVersion={0}", localVersion);
                return GetClusterMembersWithVersionsOlderThan(localVersion).Any();
            }
            catch (Exception ex)
            {
                Logger.TraceError("ClusterConfigurationBL.ClusterMembersWithVersionsOlderThanLocalServer failed: {0}", ex);
                return false;
            }
        }

        #region Cluster management

        /// <summary>
        /// The host base URL, server info and IIS site id all go to a single command.
        /// </summary>
        public void SetNewClusterEnvironment(string hostBaseUrl, ServerInfo serverInfo, long iisSiteId)
        {
            Logger.TraceInfo("Setting up New Cluster environment.");
            CommandRunnerFactory.Create().RunCommand(new SetNewClusterEnvironmentCommand(hostBaseUrl, serverInfo, iisSiteId));
        }

        public void RemoveClusterEnvironment()
        {
            Logger.TraceInfo("Removing cluster environment.");
            CommandRunnerFactory.Create().RunCommand(new RemoveClusterEnvironmentCommand());
        }

        public void UpdateHostBaseUrl(string newHostBaseUrl)
        {
            Logger.TraceInfo("Updating cluster host base url");
            CommandRunnerFactory.Create().RunCommand(new SetClusterAddressCommand(newHostBaseUrl));
        }

        /// <summary>
        /// False both when the cmdlet reports false and when it returns no objects, since SetResult
        /// then leaves the property at its default.
        /// </summary>
        public bool GetClusterUpgradeStatus()
        {
            Logger.TraceInfo("Getting Cluster Upgrade Status.");
            var command = new GetClusterUpgradeStatusCommand();
            CommandRunnerFactory.Create().RunCommand(command);

            return command.ClusterUpgradeStatus;
        }

        #endregion
    }
}
