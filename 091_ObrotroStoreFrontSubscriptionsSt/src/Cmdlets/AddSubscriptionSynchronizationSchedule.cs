/*
 * PowerShell cmdlet that replaces the subscription synchronization schedule with either one
 * repeating interval or a list of fixed times of day. Two parameter sets keep the two forms apart,
 * so PowerShell binds only one of them per call. ProcessRecord asks for confirmation and then
 * hands the bound values to SubscriptionStoreManagement. The manager clears the stored schedules,
 * writes the new ones, saves the configuration and restarts the subscription store service.
 */
using System;
using System.Management.Automation;
using System.Linq;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    [CmdletDescription("Add a Subscription Synchronization schedule",
        "Add a Subscription Synchronization schedule to pull self service subscription changes from a remote StoreFront server group.",
        Notes = @"Restarts the Obrotro Subscription Store Service to read new settings.The schedule can be re-occurring using a specific interval or at specific times of the day, not both.")]
        [CmdletExample(ExampleName = "Add an hourly synchronization schedule", ExampleCommand = @"Add-STFSubscriptionSynchronizationSchedule -ReccuringStartTime 12:00:00 -ReccuringInterval 60", ExampleRemarks = "Adds a schedule that will commence at 12:00 and repeat hourly.")]
        [CmdletExample(ExampleName = "Add absolute times during the day to synchronize", ExampleCommand = @"Add-STFSubscriptionSynchronizationSchedule -DailySchedule 00:00:00,06:00:00,12:00:00,18:00:00", ExampleRemarks = "Create a schedule to synchronize four times a day.")]
        [CmdletRelatedCmdlets(typeof(ClearSubscriptionSynchronizationSchedule), typeof(GetSubscriptionSynchronizationSchedule))]
    [Cmdlet(VerbsCommon.Add, @"STFSubscriptionSynchronizationSchedule", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddSubscriptionSynchronizationSchedule : SDKCmdletBase
    {
        private const string Noun = @"SubscriptionSynchronizationSchedule";

        /// <summary>
        /// ProcessRecord compares ParameterSetName with RecurringParamSet to choose which manager
        /// call runs. Any other bound set goes to the daily-schedule branch.
        /// </summary>
        private const string RecurringParamSet   = "RecurringParamSet";
        private const string ScheduleParamSet = "ShecduleParamSet";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = RecurringParamSet, HelpMessage = "The earliest time at which the first re-occurring synchronization will commence")]
        [ValidateNotNull]
        public TimeSpan RecurringStartTime { get; set; }

        /// <summary>
        /// This parameter is optional. When it is omitted it stays 0 and is passed on as is, which
        /// gives a schedule named "0 minute interval".
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, ParameterSetName = RecurringParamSet, HelpMessage = "Number of minutes between each synchronization")]
        public int RecurringInterval { get; set; }

        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ScheduleParamSet, HelpMessage = "Absolute times at which synchronization will occur during a single day")]
        [ValidateNotNullOrEmpty]
        public TimeSpan[] DailySchedule { get; set; }

        protected override void ProcessRecord()
        {
            string message;

            // The confirmation text describes the interval only when one was actually supplied.
            // Otherwise it lists the daily times, joined by ToArrayString with a comma separator.
            if (ParameterIsPresent("RecurringInterval"))
            {
                message = string.Format("{0} minute recurring interval", RecurringInterval);
            }
            else
            {
                message = string.Format("{0} daily schedule", DailySchedule.ToArrayString(","));
            }

            // With -WhatIf or a declined prompt, nothing is changed and the service is not
            // restarted.
            if (ShouldProcess(message) == false)
            {
                return;
            }

            try
            {
                SubscriptionStoreManagement manager = new SubscriptionStoreManagement(FrameworkManagement);

                // Both manager calls clear the existing schedules before adding, so this cmdlet
                // replaces the current schedule rather than appending to it.
                if (ParameterSetName.Equals(RecurringParamSet))
                {
                    manager.AddSynchronizationInterval(RecurringInterval, RecurringStartTime);
                }
                else
                {
                    manager.AddSynchronizationSchedules(DailySchedule.ToList());
                }              
            }
            catch (Exception ex)
            {
                // A failure is logged and written as a non-terminating error whose ID is the
                // exception's full type name, so the pipeline keeps running.
                LogException(ex);

                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
