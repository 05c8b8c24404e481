/*
 * Grants named servers permission to pull subscriptions from the local Subscription Store. After a
 * ShouldProcess check on the server names, the names are handed as a list to
 * SubscriptionStoreManagement, which applies the grant through a new SecurityGroupManagement.
 * Errors are logged and reported without stopping the pipeline.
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
    /// Grant computers permission to synchronize subscriptions
    /// </summary>
    [CmdletDescription(
            "Grant a computer synchronization permissions",
            "Grant a StoreFront server on the same domain permission to synchronize from the local Subscription Store.",
            Notes = "Restarts the Obrotro Subscription Store Service to read new settings."
        ),
        CmdletExample(
            ExampleName = "Grant multiple server synchronization permissions",
            ExampleCommand = "Grant-STFComputerSynchronizationPermission -RemoteServer APACSF1,APACSF2",
            ExampleRemarks = "Grant StoreFront servers APACSF1 and APACSF2 from the APAC StoreFront group permissions to synchronize."
        ),
        CmdletRelatedCmdlets(typeof(RevokeSubscriptionSynchronizationPermission)),
        Cmdlet(VerbsSecurity.Grant, "STFComputerSynchronizationPermission", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class GrantComputerSynchronizationPermission : SDKCmdletBase
    {      
        /// <summary>
        /// Netbios names of the servers to grant permission to
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Netbios name of the server to grant permission to"),
        ValidateNotNullOrEmpty]
        public string[] RemoteServer { get; set; }

        private const string Noun = "ComputerSynchronizationPermission";

        /// <summary>
        /// The cmdlet processing handler called once per record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // With -WhatIf or a declined -Confirm, this returns before any change. The target
                // shown is RemoteServer passed through ToArrayString with a comma separator, as in
                // APACSF1,APACSF2.
                if (!ShouldProcess(RemoteServer.ToArrayString(","))) return;

                // RemoteServer accepts pipeline input and ProcessRecord runs once per piped
                // record, so piped names are granted in separate calls, not in one batch.
                new SubscriptionStoreManagement(FrameworkManagement).AuthorizeRemoteSubscriptionSynchronisationPull(RemoteServer.ToList(), new SecurityGroupManagement());
            }
            catch (Exception ex)
            {
                LogException(ex, (short)LogCategory.Exception, (short)LogMessageId.AddFarm);
                // The error id is the exception's full type name, and the pipeline continues after
                // the error is written.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
