namespace Framework.Tests.PerformanceCounters
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    using Obrotro.DeliveryServices.Authentication.Explicit.Core.PerformanceCounters;
    using Obrotro.DeliveryServices.CredentialWallet.Metrics;
    using Obrotro.DeliveryServices.Explicit.Delegated.Server.Counters;
    using Obrotro.DeliveryServices.PerformanceCounters.Common;

    using Xunit;

    public class PerformanceCountersTests
    {
        private static void Install(string category, PerformanceCounterCategoryType type, params CounterCreationData[] counters)
        {
            if (!PerformanceCounterCategory.Exists(category))
            {
                PerformanceCounterCategory.Create(category, category, type, new CounterCreationDataCollection(counters));
            }
        }

        private static long Read(string category, string counter, string instance = "")
        {
            using (var pc = new PerformanceCounter(category, counter, instance, true))
            {
                return pc.RawValue;
            }
        }

        [Fact]
        public void AuthenticateCounterRecordsEachTimedCallIntoTheInstalledCounters()
        {
            var category = Obrotro.DeliveryServices.Explicit.Delegated.Server.Counters.Constants.Category;
            Install(category, PerformanceCounterCategoryType.SingleInstance, DelegatedExplicitAuthenticateCounter.CreateCounterCreationData());
            var name = DelegatedExplicitAuthenticateCounter.AuthenticationCounterName;
            var before = Read(category, CounterNames.Total(name));

            using (new DelegatedExplicitAuthenticateCounter())
            {
                Thread.Sleep(20);
            }

            Assert.Equal(before + 1, Read(category, CounterNames.Total(name)));
            Assert.Equal(before + 1, Read(category, CounterNames.AverageTimeBase(name)));
            Assert.True(Read(category, CounterNames.AverageTime(name)) >= Stopwatch.Frequency / 100);
        }

        [Fact]
        public void ExplicitJsonCounterRecordsOneResultPerOperationUnderItsSiteInstance()
        {
            var category = ExplicitJsonCounter.ExplictJsonCategory;
            Install(category, PerformanceCounterCategoryType.MultiInstance, ExplicitJsonCounter.CreateCounterCreationData());

            using (var counter = new ExplicitJsonCounter("1", "/Citrix/Auth"))
            {
                counter.MarkOperationSuccess();
                counter.RecordResultAndDispose();
            }

            var firstUse = Read(category, ExplicitJsonCounter.TimestampCounterName, "1 _Citrix_Auth");
            using (new ExplicitJsonCounter("1", "/Citrix/Auth"))
            {
            }

            Assert.Equal(1, Read(category, ExplicitJsonCounter.SuccessCounterName, "1 _Citrix_Auth"));
            Assert.Equal(1, Read(category, ExplicitJsonCounter.FailureCounterName, "1 _Citrix_Auth"));
            Assert.NotEqual(0, firstUse);
            Assert.Equal(firstUse, Read(category, ExplicitJsonCounter.TimestampCounterName, "1 _Citrix_Auth"));
        }

        [Fact]
        public void WalletMetricsRunWhereTheirCategoriesAreNotInstalled()
        {
            Assert.False(PerformanceCounterCategory.Exists(CredentialWalletMetrics.WalletCategory));

            var metrics = new CredentialWalletMetrics();
            using (new WalletTimer(metrics.ReportStoreOperationTime))
            {
            }

            metrics.ReportPurgeInfo(3, 10);
            metrics.ReportSynchronizationAttempt();
            metrics.ReportSynchronizationResults(1, 2, 3, 4);
            metrics.Dispose();
        }
    }
}
