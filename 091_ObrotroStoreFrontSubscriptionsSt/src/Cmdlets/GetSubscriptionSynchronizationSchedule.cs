/*
 * Writes each configured subscription synchronisation schedule to the pipeline. The Subscription
 * Store Service configuration is loaded through FrameworkManagement and a
 * SubscriptionStoreServiceFactory, and its SubscriptionSynchronisation.Schedules are enumerated.
 * Any failure, including a missing service, becomes a logged, non-terminating error.
 */
namespace Obrotro.StoreFront.SubscriptionsStore.Cmdlets
{
    using System;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;

    /// <summary>
    /// Get the subscription synchronization schedule
    /// </summary>
    [CmdletDescription(
            "Get the subscription synchronization schedule",
            "Gets a summary of the current subscription synchronization schedule."),
        CmdletExample(
            ExampleName = "Get the current schedule",
            ExampleCommand = "Get-STFSubscriptionSynchronizationSchedule",
            ExampleRemarks = "Get the currently configured synchronization schedule.",
            ExampleOutput = @"ScheduleName                            Start                                                            IntervalRepeat
------------                            -----                                                            --------------
60 minute interval                      10:00:00                                                                     60"),
        CmdletRelatedCmdlets(
            typeof(AddSubscriptionSynchronizationSchedule),
            typeof(ClearSubscriptionSynchronizationSchedule)),
        Cmdlet(VerbsCommon.Get, "STFSubscriptionSynchronizationSchedule", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low), 
        OutputType(typeof(SynchronizationSchedule))]
    public class GetSubscriptionSynchronizationSchedule : SDKCmdletBase
    {
        private const string Noun = "SubscriptionSynchronizationSchedule";

        /// <summary>
        /// The cmdlet processing handler called once per record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The 'as' cast yields null both when no feature comes back and when the feature
                // is some other type, so a single check covers both cases.
                var service = FrameworkManagement.GetConfigBasedFeature(new SubscriptionStoreServiceFactory()) as SubscriptionStoreService;
                if (service == null)
                {
                    // Thrown only to reach the catch below, which logs it and writes it as an
                    // error record.
                    throw new Exception("Subscription Store Service not found");
                }
                // Each schedule becomes its own SynchronizationSchedule object in the pipeline.
                // With no schedules, nothing is written and no error is raised.
                service.SubscriptionSynchronisation.Schedules.ForEach(WriteObject);
            }
            catch (Exception ex)
            {
                LogException(ex, (short)LogCategory.Exception, (short)LogMessageId.AddFarm);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
