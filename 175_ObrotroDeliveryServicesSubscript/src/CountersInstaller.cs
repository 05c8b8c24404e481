/*
 * Registers the subscription store performance counter category at install time. The constructor
 * adds one counter installer, and its counter definitions come from SubscriptionsCounter, so the
 * names installed match the names the runtime writes to.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters
{
    /// <summary>
    /// Used to install performance counters
    /// </summary>
    [RunInstaller(true)]
    public class CountersInstaller : Installer
    {
        public CountersInstaller()
        {
            Installers.Add(CreatePerformanceCountersInstaller());
        }

        private static PerformanceCounterInstaller CreatePerformanceCountersInstaller()
        {
            var installer = new PerformanceCounterInstaller
            {
                CategoryName = CounterConstants.Category,
                CategoryHelp = CounterConstants.Category,
                CategoryType = PerformanceCounterCategoryType.MultiInstance
            };
            installer.Counters.AddRange(SubscriptionsCounter.CreateCounterCreationData());
            return installer;
        }
    }
}
