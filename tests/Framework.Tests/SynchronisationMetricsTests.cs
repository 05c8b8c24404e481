namespace Framework.Tests.PerformanceCounters
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters;

    using Xunit;

    public class SynchronisationMetricsTests
    {
        private static long Read(string counter)
        {
            using (var pc = new PerformanceCounter(PerformanceCounterConstants.Category, counter, string.Empty, true))
            {
                return pc.RawValue;
            }
        }

        [Fact]
        public void MetricsWriteARunIntoTheCountersTheInstallerCreates()
        {
            // Mono's PerformanceCounterInstaller.Install creates nothing: create what the installer holds.
            var installer = (PerformanceCounterInstaller)new CountersInstaller().Installers[0];
            if (!PerformanceCounterCategory.Exists(installer.CategoryName))
            {
                PerformanceCounterCategory.Create(installer.CategoryName, installer.CategoryHelp, installer.CategoryType, installer.Counters);
            }

            using (var metrics = new SynchronisationMetrics())
            {
                metrics.Start();
                Assert.NotEqual(0, Read(PerformanceCounterConstants.SubscriptionsSynchronisingCounter));

                metrics.UpdateSubscriptionsFound(7);
                metrics.UpdateSubscriptionsSynchronised(5);
                metrics.Stop();

                Assert.Equal(0, Read(PerformanceCounterConstants.SubscriptionsSynchronisingCounter));
                Assert.Equal(7, Read(PerformanceCounterConstants.SubscriptionsFoundCounter));
                Assert.Equal(5, Read(PerformanceCounterConstants.SubscriptionsSynchronisedCounter));
            }
        }
    }
}
