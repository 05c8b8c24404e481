/*
 * Answers questions about cluster members from a process-wide cache of hostname-to-thumbprint
 * pairs, loaded by running Get-DSCertificateMemberThumbprints. The cache and its purge flag are
 * static, so every instance shares them, and both lookups take the same lock before they refresh
 * and read. A reload happens when nothing is cached yet or a purge was requested. Thumbprint
 * lookups reuse the cache, while listing member names always forces a reload.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    public class ConfigurationReaderBL : IConfigurationReaderBL
    {
        private static readonly Tracer Tracer = ConfigurationReplicationPowerShellTracer.Tracer;
        private static readonly object Lock = new object();
        /// <summary>
        /// Set by PurgeClusterMemberCache and cleared after the next reload.
        /// </summary>
        private static bool purgeClusterMembers;
        private static Dictionary<string, string> clusterMembers;

        public static void PurgeClusterMemberCache()
        {
            purgeClusterMembers = true;
        }
        
        public string GetClusterMemberCertificateThumbprint(string hostname)
        {
            // Returned unchanged when the host is not a known member.
            var thumbprint = string.Empty;
            
            Tracer.WriteVerbose("Getting certificate thumbprint for: {0}.", hostname);
            lock(Lock)
            { 
                RefreshClusterMembers();
                // The hostname is lower-cased to match how the cache stores its keys, so HostA and
                // hosta find the same entry.
                if (clusterMembers != null && clusterMembers.ContainsKey(hostname.ToLower()))
                {
                    thumbprint = clusterMembers[hostname.ToLower()];
                }
            }
             
            return thumbprint;
        }

        public List<string> GetClusterMemberNames()
        {
            Tracer.WriteVerbose("Getting cluster member hostnames");
            lock (Lock)
            {
                // Marks the cache stale so that the returned names come from a new run of the
                // command.
                PurgeClusterMemberCache();
                RefreshClusterMembers();
                return new List<string>(clusterMembers.Keys);
            }
        }

        private static void RefreshClusterMembers()
        {
            if (clusterMembers == null || purgeClusterMembers)
            {
                Tracer.WriteVerbose("Loading certificate thumbprint cache.");
                // Every reload sets up a new runner factory, with only the
                // ConfigurationReplication module registered.
                var cmd = new GetCertificateMemberThumbprints();
                var commandRunnerFactory = new CommandRunnerFactory();
                commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
                var commandRunner = commandRunnerFactory.Create();
                commandRunner.RunCommand(cmd);
                Tracer.WriteVerbose("Found {0} cluster member certs", cmd.ClusterMembers.Count);
                clusterMembers = cmd.ClusterMembers;
                purgeClusterMembers = false;
            }
        }
    }
}
