/*
 * PowerShell cmdlet that deletes all remote StoreFront synchronization sources after confirmation.
 * SubscriptionStoreManagement empties the remote cluster list, saves the configuration and
 * restarts the subscription store service.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    [CmdletDescription("Clear Synchronization sources",
        "Clear all remote StoreFront cluster subscription synchronization sources.",
        Notes = "Restarts the Obrotro Subscription Store Service to read new settings.")]
    [CmdletExample(ExampleName = "Clear all subscription sources", ExampleCommand = @"Clear-STFSubscriptionSynchronizationSource", ExampleRemarks = "Clears all subscription synchronization sources.")]
    [CmdletRelatedCmdlets(typeof(AddSubscriptionSynchronizationSource), typeof(RemoveSubscriptionSynchronizationSource))]
    [Cmdlet(VerbsCommon.Clear, "STFSubscriptionSynchronizationSource", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class ClearSubscriptionSynchronizationSource : SDKCmdletBase
    {
        private const string Noun = @"SubscriptionSynchronizationSource";

        protected override void ProcessRecord()
        {
            // High ConfirmImpact makes PowerShell prompt by default. Declining the prompt, or
            // using -WhatIf, returns before the configuration is touched.
            if (ShouldProcess("Clear") == false)
            {
                return;
            }

            try
            {
                // All remote clusters are removed at once, while the schedules and the
                // synchronizer group's members are left as they are.
                new SubscriptionStoreManagement(FrameworkManagement).ClearRemoteSubscriptionSynchronisationPull();
            }
            catch (Exception ex)
            {
                // Errors are logged and written as non-terminating records keyed by the
                // exception's full type name.
                LogException(ex);

                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
   }
