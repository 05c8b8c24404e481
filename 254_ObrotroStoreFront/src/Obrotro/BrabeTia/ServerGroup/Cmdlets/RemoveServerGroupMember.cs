namespace Obrotro.StoreFront.ServerGroup.Cmdlets
{
    using System;
    using System.DirectoryServices.ActiveDirectory;
    using System.Linq;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model.Cluster;
    using Obrotro.StoreFront.Model.WindowsServices.Pnrs;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Properties;
    using Obrotro.StoreFront.WindowsServices.ConfigurationReplication;
    using Obrotro.StoreFrontConfiguration;

    /// <summary>
    /// A cmdlet for removing a server from the brabetia server group.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [CmdletDescription("Remove a member from the Server group", "Removes a server that was previously joined from the BrabeTia server group.")]
    [CmdletExample(ExampleName = "Remove server from the group", ExampleCommand = "Remove-STFServerGroupMember -Name 'ServerB'", ExampleRemarks = "Remove ServerB from the BrabeTia server group.")]
    [CmdletExample(ExampleName = "Remove server from the group and clear configuration", ExampleCommand = "Remove-STFServerGroupMember -Name 'ServerB' -Notify", ExampleRemarks = "Removes the server from the server group and notifies that it should clear the configuration it has.")]
    public class RemoveServerGroupMember : SDKInstallCmdletBase
    {
        /// <summary>
        /// Noun used by this cmdlet.
        /// </summary>
        protected const string Noun = "ServerGroupMember";

        /// <summary>
        /// The name of the server to remove.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, HelpMessage = "The host name of the server to remove")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// A flag used to indicate that the server should be notified it was removed.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, HelpMessage = "Notify removed server to clear configuration (if it is contactable)")]
        public SwitchParameter Notify { get; set; }

        #region SDKCmdletBase implementation

        /// <summary>
        /// Identify the cmdlet to the base cmdlet handling
        /// </summary>
        protected override void ProcessRecord()
        {
            // Every failure below, including the two thrown checks, is logged and written as a
            // non-terminating error record instead of ending the pipeline.
            try
            {
                // The tracer is disposed on every exit path, including the early returns.
                using (this.CreateCmdletTracer(this.CmdletName))
                {
                    // Checks to see if the user wishes to run. Confirm or WhatIf
                    if (!this.ShouldProcess(this.Name))
                    {
                        // Answering no to Confirm, or running with WhatIf, returns before anything
                        // is read or changed.
                        return;
                    }

                    // Find the cluster management
                    var cluster = FrameworkManagement.GetConfigBasedFeature(new ClusterManagementFactory(FrameworkManagement.GetSites().Select(site => site.HostbaseUrl).ToArray()))
                                                     as ClusterManagement;

                    // If the feature is missing or is not a ClusterManagement, the cmdlet changes
                    // nothing and writes no output.
                    if (cluster != null)
                    {
                        var csrm = new ConfigurationReplicationServiceManagement("localhost");

                        // if this server isn't in a state we're expecting it to be, just exit out
                        var statusCheck = csrm.GetUpdateStatus();
                        ServiceStatus.UpdateStatus updateStatus = statusCheck.CurrentUpdateStatus;
                        // Removal goes ahead only when no update is in flight, meaning the state
                        // is Applied, Failed, Rejected or NotInCluster. Any other state writes a
                        // warning and changes nothing.
                        if (!IsCompleteState(updateStatus)
                            && updateStatus != ServiceStatus.UpdateStatus.Idle)
                        {
                            WriteWarning(Resources.ClusterServiceBusy);
                            return;
                        }

                        // Last server can't be removed
                        if (cluster.ClusterMembers.Count == 1)
                        {
                            // A group must keep at least one member. This check runs before the
                            // name is looked at, so it also rejects a name that is not in the
                            // group.
                            throw new Exception(Resources.ClusterMemberMinimumCount);
                        }

                        // if this machine is attempting to remove itself we need to block this
                        if (Name.Equals(ServerInfo.LocalServer.Hostname, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new Exception(Resources.ClusterMemberSelfRemoval);
                        }
                        
                        // Host names are compared case-insensitively. A name that is not a member
                        // skips all of the cleanup and writes no warning.
                        var remove = cluster.ClusterMembers.FirstOrDefault(member => member.Hostname.Equals(Name, StringComparison.OrdinalIgnoreCase));
                        if (remove != null)
                        {
                            // The PNRS client and the machine account are keyed by Server, not
                            // Hostname. Server is captured here, before the member is removed.
                            var removedServer = remove.Server;

                            // Save the configuration
                            cluster.ClusterMembers.Remove(remove);
                            // The removal is saved before any cleanup. If a later step throws, the
                            // member stays removed from config while the certificate, PNRS or
                            // group cleanup may not have run.
                            cluster.Save();

                            // Remove the certificate being held for replication
                            CertificateManagement.RemoveCertificate(remove.CertificateThumbprint);

                            // Allow PNRS to not replicate to this cluster member
                            var pnrsManagement = FrameworkManagement.GetConfigBasedFeature(new PeerResolutionServiceFactory()) as PeerResolutionService;
                            // The PNRS update, service restart, cache clear and group removal run
                            // only when the removed server has a PNRS replication client.
                            if (pnrsManagement != null)
                            {
                                var client = pnrsManagement.PeerResolver.Replication.Clients.FirstOrDefault(c => c.Name.Equals(removedServer, StringComparison.OrdinalIgnoreCase));
                                if (client != null)
                                {
                                    pnrsManagement.PeerResolver.Replication.Clients.Remove(client);
                                    pnrsManagement.Save();

                                    // restart replication so it doesn't throw exceptions when it can't find the removed server
                                    ServiceUtilities.RestartService("Obrotro Peer Resolution Service", true);

                                    // clean up the attempts cached by the CSRS for the server
                                    var configReplicationManager = new ConfigurationReplicationServiceManagement("localhost");
                                    configReplicationManager.ClearClusterMemberDetailsCache();

                                    // The machine account takes the form domain\server$, for
                                    // example "corp.example.com\SERVERB$". GetComputerDomain
                                    // throws on a machine with no domain, and the outer catch
                                    // reports it.
                                    var domainName = Domain.GetComputerDomain().Name;
                                    var account = string.Format(@"{0}\{1}$", domainName, removedServer);
                                    SecurityGroupManagement.RemoveMemberFromGroup(account, "ObrotroClusterMembers", true);
                                }
                            }

                            // Should we notify this server that it should clear its config.
                            if (Notify)    
                            {
                                try
                                {
                                    // Notify the server it has been removed
                                    var scrm = new ConfigurationReplicationServiceManagement(Name);
                                    // The notification is sent to the host name given as Name, not
                                    // to the Server value.
                                    scrm.RemoveClusterMember();
                                }
                                catch (Exception ex)
                                {
                                    // report an error if there's an issue but otherwise continue on.
                                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Failed to notify remote server '{1}' that it had been removed from the cluster: {2}", this.CmdletName, Name, ex));
                                    // An unreachable server only produces a warning, because the
                                    // local removal has already been saved.
                                    WriteWarning(Resources.ClusterMemberRemovalNotificationFailure);
                                }
                            }

                            // not in a cluster anymore. Allow the service to stop
                            csrm.ClearClusterMemberDetailsCache();
                            // This runs against the local service whether or not -Notify was
                            // given.
                            csrm.UpdateCluster();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, LogCategory.Admin, LogEvent.GenericException);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Check to see if the passed in status is considered a complete state.
        /// </summary>
        /// <param name="status">The update status to check for completeness</param>
        /// <returns>True if the update status is considered a terminal state</returns>
        protected static bool IsCompleteState(ServiceStatus.UpdateStatus status)
        {
            // Applied, Failed and Rejected are the only terminal states. Every other value returns
            // false.
            switch(status)
            {
                case ServiceStatus.UpdateStatus.Complete:
                case ServiceStatus.UpdateStatus.Errored:
                case ServiceStatus.UpdateStatus.Faulted:
                    return true;
            }

            return false;
        }

        #endregion
    }
}
