/*
 * Revokes subscription synchronisation pull permission, either for named servers or for all,
 * through SubscriptionStoreManagement and a new SecurityGroupManagement. The parameter set picks
 * the path. Name passes the RemoteServer list, and All calls the overload that takes no server
 * list. ConfirmImpact is High, so under PowerShell's default confirmation preference the user is
 * prompted before anything is revoked.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    using System;
    using System.Linq;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;    
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    
    /// <summary>
    /// Revoke computers' permission to synchronize subscriptions
    /// </summary>
    [CmdletDescription(
            "Revoke a computers synchronization permissions",
            "Revoke permissions for a StoreFront server on the same domain permission to synchronize from the local Subscription Store.",
            Notes = "Restarts the Obrotro Subscription Store Service to read new settings."
        ),
        CmdletExample(
            ExampleName = "Revoke synchronization permissions for multiple servers",
            ExampleCommand = "Revoke-STFComputerSynchronizationPermission -RemoteServer APACSF1,APACSF2",
            ExampleRemarks = "Revoke StoreFront servers APACSF1 and APACSF2 from the APAC StoreFront group the permissions to synchronize."
        ),
        CmdletRelatedCmdlets(typeof(GrantComputerSynchronizationPermission)),
        Cmdlet(VerbsSecurity.Revoke, "STFComputerSynchronizationPermission", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RevokeSubscriptionSynchronizationPermission : SDKCmdletBase
    {
        /// <summary>
        /// PowerShell creates cmdlet instances through this public parameterless constructor, and
        /// there is nothing to initialise.
        /// </summary>
        public RevokeSubscriptionSynchronizationPermission()
        {

        }

        /// <summary>
        /// Netbios names of the servers to revoke permissions for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = NameParamSet, HelpMessage = "The Netbios name of the server to revoke permissions for"),
        ValidateNotNullOrEmpty]
        public string[] RemoteServer { get; set; }

        /// <summary>
        /// The switch's value is never read. Supplying it only selects the All parameter set.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = AllParamSet, HelpMessage = "Revoke all permissions"),
        ValidateNotNull]
        public SwitchParameter All { get; set; }

        private const string Noun = "ComputerSynchronizationPermission";
        private const string AllParamSet = "All";
        private const string NameParamSet = "Name";

        /// <summary>
        /// The cmdlet processing handler called once per record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // In the All set RemoteServer is null, so the confirmation target falls back to
                // the literal text "All". Otherwise it is the names joined by ToArrayString with a
                // comma separator.
                if(!ShouldProcess(RemoteServer != null ? RemoteServer.ToArrayString(",") : AllParamSet)) return;
                switch(ParameterSetName){
                    case NameParamSet:
                        // RemoteServer accepts pipeline input, so piped names are revoked one
                        // ProcessRecord call at a time.
                        new SubscriptionStoreManagement(FrameworkManagement).RevokeRemoteSubscriptionSynchronisationPull(RemoteServer.ToList(), new SecurityGroupManagement());
                        break;
                    case AllParamSet:
                        // This overload takes no server names, and SubscriptionStoreManagement
                        // decides which accounts it revokes.
                        new SubscriptionStoreManagement(FrameworkManagement).RevokeRemoteSubscriptionSynchronisationPull(new SecurityGroupManagement());
                        break;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, (short)LogCategory.Exception, (short)LogMessageId.AddFarm);
                // The error is non-terminating, so further piped records are still processed.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
