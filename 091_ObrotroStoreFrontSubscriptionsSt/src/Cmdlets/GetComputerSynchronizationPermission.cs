/*
 * Lists the computer accounts allowed to pull subscriptions from this server. It asks a
 * SubscriptionStoreManagement built on the cmdlet's FrameworkManagement for the authorized pull
 * accounts and writes each account to the pipeline as a string. Any failure is logged and reported
 * as a non-terminating error, so the command ends without throwing.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    using System;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;

    /// <summary>
    /// Get the computer accounts permitted to synchronize subscriptions
    /// </summary>
    [CmdletDescription(
            "Get the computers with permission to synchronize",
            "Get the Active Directory computer accounts with permission to synchronize subscriptions from this server."),
        CmdletExample(
            ExampleName = "Get permitted synchronization accounts",
            ExampleCommand = "Get-STFComputerSynchronizationPermission",
            ExampleRemarks = "Get the Active Directory accounts of the StoreFront servers with permissions to synchronize.",
            ExampleOutput = @"
SFDomain\SFEUServer1
SFDomain\SFEUServer2
SFDomain\SFUSServer1
SFDomain\SFUSServer2"),
        CmdletRelatedCmdlets(
            typeof(AddSubscriptionSynchronizationSource),
            typeof(ClearSubscriptionSynchronizationSource)),
        Cmdlet(VerbsCommon.Get, "STFComputerSynchronizationPermission", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None),
        OutputType(typeof(string))]
    public class GetComputerSynchronizationPermission : SDKCmdletBase
    {
        /// <summary>
        /// PowerShell creates cmdlet instances through this public parameterless constructor, and
        /// there is nothing to initialise.
        /// </summary>
        public GetComputerSynchronizationPermission()
        {

        }

        private const string Noun = "ComputerSynchronizationPermission";

        /// <summary>
        /// The cmdlet processing handler called once per record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // A new SecurityGroupManagement is passed in for the account lookup. Each returned
                // account becomes its own pipeline object, so an empty result writes nothing.
                new SubscriptionStoreManagement(FrameworkManagement).GetAuthorizedRemoteSubscriptionSynchronisationPullAccounts(new SecurityGroupManagement()).ForEach(WriteObject);
            }
            catch (Exception ex)
            {
                LogException(ex, (short)LogCategory.Exception, (short)LogMessageId.AddFarm);
                // The exception's full type name serves as the error identifier, and no target
                // object is attached.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
