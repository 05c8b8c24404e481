/*
 * PowerShell cmdlet that removes every configured subscription synchronization schedule after
 * confirmation. SubscriptionStoreManagement empties the schedule list, saves the configuration and
 * restarts the subscription store service.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    [CmdletDescription("Clear the subscription synchronization schedule",
        "Clear the subscription synchronization schedule configured to pull self service subscription changes from a remote StoreFront group.",
        Notes = @"Restarts the Obrotro Subscription Store Service to read new settings.")]
    [CmdletExample(ExampleName = "Clear synchronization schedules", ExampleCommand = @"Clear-STFSubscriptionSynchronizationSchedule", ExampleRemarks = "Clear all synchronization schedules.")]
    [CmdletRelatedCmdlets(typeof(AddSubscriptionSynchronizationSchedule), typeof(GetSubscriptionSynchronizationSchedule))]
    [Cmdlet(VerbsCommon.Clear, @"STFSubscriptionSynchronizationSchedule", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class ClearSubscriptionSynchronizationSchedule : SDKCmdletBase
    {
        private const string Noun = @"SubscriptionSynchronizationSchedule";

        protected override void ProcessRecord()
        {
            // ConfirmImpact is High, so under the default confirmation preference PowerShell
            // prompts before anything is cleared. ShouldProcess also honours -WhatIf.
            if (ShouldProcess("Clear") == false)
            {
                return;
            }

            try
            {
                // Both interval and daily-time schedules are removed. A new schedule has to be
                // added afterwards with Add-STFSubscriptionSynchronizationSchedule.
                new SubscriptionStoreManagement(FrameworkManagement).ClearSynchronizationSchedules();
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
