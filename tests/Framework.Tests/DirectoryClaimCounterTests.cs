namespace Framework.Tests.PerformanceCounters
{
    using System.Diagnostics;
    using System.Threading;

    using Obrotro.DeliveryServices.PerformanceCounters.Common;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Counters;

    using Xunit;

    public class DirectoryClaimCounterTests
    {
        private static long Read(string counter)
        {
            using (var pc = new PerformanceCounter(Constants.Category, counter, string.Empty, true))
            {
                return pc.RawValue;
            }
        }

        [Fact]
        public void InstallerCreatesTheCategoryThatTheClaimCounterRecordsInto()
        {
            // Mono's PerformanceCounterInstaller.Install creates nothing: create what the installer holds.
            var installer = (PerformanceCounterInstaller)new PerformanceCountersInstaller().Installers[0];
            if (!PerformanceCounterCategory.Exists(installer.CategoryName))
            {
                PerformanceCounterCategory.Create(installer.CategoryName, installer.CategoryHelp, installer.CategoryType, installer.Counters);
            }

            var name = DelegatedDirectoryClaimCounter.DirectoryClaimCounterName;
            var before = Read(CounterNames.Total(name));

            using (new DelegatedDirectoryClaimCounter())
            {
                Thread.Sleep(20);
            }

            Assert.Equal(before + 1, Read(CounterNames.Total(name)));
            Assert.Equal(before + 1, Read(CounterNames.AverageTimeBase(name)));
            Assert.True(Read(CounterNames.AverageTime(name)) >= Stopwatch.Frequency / 100);
        }
    }
}
