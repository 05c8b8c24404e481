/*
 * Registers the subscription performance counter category at install time. The RunInstaller
 * attribute lets installation tools find this class. Its constructor builds one
 * PerformanceCounterInstaller that holds creation data for every operation name in
 * CounterConstants.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters
{
    /// <summary>
    /// Installer installs perfomance counters.
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountersInstaller"/> class.
        /// </summary>
        public CountersInstaller()
        {
            // The category help text reuses the category name. SingleInstance means the counters
            // have no per-instance breakdown.
            var performaceInstaller = new PerformanceCounterInstaller
            {
                CategoryName = CounterConstants.Category,
                CategoryHelp = CounterConstants.Category,
                CategoryType = PerformanceCounterCategoryType.SingleInstance
            };

            // This list mirrors the counters that MonitoringSubscriptionManager constructs. A name
            // left out here is not created by this installer.
            var counters = new[]
                               {
                                   CounterConstants.CounterDispose,
                                   CounterConstants.CounterSaveChanges,
                                   CounterConstants.CounterGetSubscriptions,
                                   CounterConstants.CounterGetSubscription,
                                   CounterConstants.CounterAddSubscriptions,
                                   CounterConstants.CounterRemoveSubscriptions,
                                   CounterConstants.CounterUpdateSubscription
                               };

            foreach (var counter in counters)
            {
                // CreateCounterCreationData returns a collection for each name, so AddRange adds
                // all of its entries at once.
                performaceInstaller.Counters.AddRange(AveragingRateTotalCounter.CreateCounterCreationData(counter));
            }

            // Adding the child installer is what puts the category into the install. Without this
            // line, this installer creates nothing.
            Installers.Add(performaceInstaller);
        }
    }
}
