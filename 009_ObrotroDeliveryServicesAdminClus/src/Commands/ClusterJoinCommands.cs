/*
 * Defines command objects for the cluster cmdlets. Each names its cmdlet in CommandText, stores
 * its arguments in the inherited Parameters collection in its constructor, and turns the returned
 * PSObject collection into typed properties in SetResult. Commands with no output leave SetResult
 * empty. The reading commands return early when PowerShellObjectUtils.HasResult reports no
 * results, so their properties then keep their defaults of null or false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Commands
{
    /// <summary>
    /// Add a server to a cluster
    /// </summary>
    public class AddClusterMemberCommand : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// joining is dereferenced here, so a null argument throws NullReferenceException before
        /// any parameter is added.
        /// </summary>
        public AddClusterMemberCommand(ExtendedServerInfo joining)
        {
            Parameters.Add("hostName", joining.Hostname);
            Parameters.Add("serverName", joining.MachineName);
            Parameters.Add("certificateThumbprint", joining.CertificateThumbprint);
        }

        public string CommandText
        {
            get { return "Add-DSClusterMember"; }
        }

        public void SetResult(Collection<PSObject> notUsed)
        {
        }
    }

    public class ClearClusterMemberCache : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get { return "Clear-DSClusterMemberDetailsCache"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }

    public class GetClusterMemberVersionsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get { return "Get-DSClusterMemberVersions"; }
        }

        /// <summary>
        /// Maps hostname to parsed version, and stays null until SetResult sees at least one result
        /// object.
        /// </summary>
        public Dictionary<string, Version> ClusterHosts { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
                return;

            // An existing dictionary is kept, so running the same instance twice adds to the
            // earlier entries.
            if (ClusterHosts == null)
            {
                ClusterHosts = new Dictionary<string, Version>();
            }

            foreach (var psObject in results)
            {
                AddServerVersion(psObject, ClusterHosts);
            }
        }

        /// <summary>
        /// Reads the Hostname and Version members of one result object and records them as a parsed
        /// Version.
        /// </summary>
        private static void AddServerVersion(PSObject psObject, Dictionary<string, Version> members)
        {
            var hostname = PowerShellObjectUtils.GetStringMemberValue(psObject, "Hostname");
            var version = PowerShellObjectUtils.GetStringMemberValue(psObject, "Version");
            Version v; 
            try
            {
                v = new Version(version);
            }
            catch (Exception)
            {
                v = new Version("0.0.0.0");
            }

            // Dictionary.Add throws ArgumentException when two results share a hostname, and that
            // exception leaves SetResult.
            members.Add(hostname, v);
        }
    }

    public class GetClusterUpgradeStatusCommand : PowerShellCommandBase, IPowerShellCommand

    {
        public string CommandText => "Get-DSClusterUpgradeStatus";
        public bool ClusterUpgradeStatus { get; set; }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
                return;
            // Only the first result object is read.
            ClusterUpgradeStatus = PowerShellObjectUtils.GetBoolMemberValue(results[0], "ClusterUpgradeStatus");
        }
    }

    public class SetClusterAddressCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetClusterAddressCommand(string newHostBaseUrl)
        {
            Parameters.Add("newHostBaseUrl", newHostBaseUrl);
        }

        public string CommandText
        {
            get { return "Set-DSClusterAddress"; }
        }

        public void SetResult(Collection<PSObject> unused)
        {
        }
    }

    /// <summary>
    /// Initiate a cluster join operation
    /// </summary>
    public class InitiateClusterJoinCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public InitiateClusterJoinCommand(string authorizerHostname, string authorizerPasscode)
        {
            Parameters.Add("authorizerHostName", authorizerHostname);
            Parameters.Add("authorizerPasscode", authorizerPasscode);
        }

        public ClusterResponse Response { get; private set; }

        public string CommandText
        {
            get { return "Start-DSClusterMemberJoin"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
                return;
            // .net fails to unpack the response message into a ClusterResponse object unless we do this as well
            var baseObject = PowerShellObjectUtils.GetMemberValue(results[0], "Response");
            // The member value is itself a PSObject wrapper, so the ClusterResponse is taken from
            // its BaseObject. Any other type throws InvalidCastException here.
            var result = ((PSObject) baseObject).BaseObject;
            Response = (ClusterResponse) result;
        }
    }

    /// <summary>
    /// Stop cluster join processing
    /// </summary>
    public class StopClusterJoinServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public string CommandText
        {
            get { return "Stop-DSClusterJoinService"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }

    /// <summary>
    /// Retrieve the status of the cluster joining service
    /// </summary>
    public class GetClusterJoinServiceStatusCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public ClusterJoinResponse Status { get; private set; }

        public string CommandText
        {
            get { return "Get-DSClusterJoinServiceStatus"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
                return;

            // As in InitiateClusterJoinCommand, the wrapped BaseObject is cast, so a value of
            // another type throws InvalidCastException.
            var baseObject = PowerShellObjectUtils.GetMemberValue(results[0], "Status");
            var result = ((PSObject)baseObject).BaseObject;
            Status = (ClusterJoinResponse)result;
        }
    }
}
