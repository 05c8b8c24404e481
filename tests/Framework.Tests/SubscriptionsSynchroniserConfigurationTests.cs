namespace Framework.Tests.SubscriptionsSynchroniserConfiguration
{
    using System;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Xunit;

    // The synchroniser's settings as its startup module (237) reads them from the service host's configuration,
    // the section as the store service's configuration model (163) reads and writes it, and the run schedule.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class SubscriptionsSynchroniserConfigurationTests : IDisposable
    {
        private const string Group = "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">";
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-ssync-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        private void Load(string schedules)
        {
            File.WriteAllText(file, Group +
                "<section name=\"subscriptionsSynchronisation\" type=\"" + typeof(SubscriptionsSynchroniserConfigSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><subscriptionsSynchronisation serviceName=\"SubscriptionsSynchroniser\">" +
                "<remoteClusters><add name=\"East\" address=\"east.example:808\" authenticationMode=\"certificate\" sendTimeout=\"00:02:00\"><stores>" +
                "<add name=\"Store1\" /><add name=\"Store2\" enabled=\"false\" /></stores></add>" +
                "<add name=\"West\" address=\"west.example:808\" enabled=\"false\" /></remoteClusters>" +
                "<schedules>" + schedules + "</schedules>" +
                "<localCluster><clusterNotification replicate=\"true\"><endpoint uri=\"net.p2p://Obrotro-Notify\"><authentication mode=\"none\" /></endpoint></clusterNotification>" +
                "<synchronisationStateData name=\"State\" location=\"/tmp/ssync-state\" /></localCluster>" +
                "</subscriptionsSynchronisation></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        [Fact]
        public void ParserGivesTheHostsClustersStoresAndLocalClusterAndNoServiceWithoutTheSection()
        {
            Load("<add name=\"Hourly\" start=\"06:00:00\" intervalRepeat=\"60\" />");
            var settings = new SubscriptionsSynchroniserSettingsConfigurationParser().CreateSubscriptionsSynchroniserSettings();
            var missing = new SubscriptionsSynchroniserSettingsConfigurationParser("obrotro.deliveryservices/noSuchSection").CreateSubscriptionsSynchroniserSettings();

            Assert.Equal("SubscriptionsSynchroniser", settings.ServiceName);
            Assert.Equal(new[] { "East", "West" }, settings.Clusters.Select(cluster => cluster.Name));
            var east = settings.Clusters[0];
            Assert.Equal("east.example:808", east.ClusterAddress);
            Assert.Equal(Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.AuthenticationMode.certificate, east.AuthenticationMode);
            Assert.Equal(TimeSpan.FromMinutes(2), east.SendTimeout);
            Assert.Equal("Store1", east.GetStore("Store1").Name);
            Assert.Null(east.GetStore("Store2"));
            Assert.False(settings.Clusters[1].Enabled);
            Assert.True(settings.RunSchedule.Single().IntervalRepeat);
            Assert.Equal("/tmp/ssync-state", settings.DictionarySettings.Location);
            Assert.True(settings.LocalClusterNotificationSettings.Replicate);
            Assert.Null(missing.ServiceName);
        }

        [Fact]
        public void SeveralSchedulesRunOnlyAtTheirStart()
        {
            Load("<add name=\"Morning\" start=\"06:00:00\" intervalRepeat=\"60\" /><add name=\"Evening\" start=\"18:00:00\" />");
            var schedules = new SubscriptionsSynchroniserSettingsConfigurationParser().CreateSubscriptionsSynchroniserSettings().RunSchedule;

            Assert.Equal(new[] { "Morning", "Evening" }, schedules.Select(schedule => schedule.Name));
            Assert.All(schedules, schedule => Assert.False(schedule.IntervalRepeat));
            Assert.Equal(TimeSpan.FromHours(24), schedules[0].GetTimeUntilNextRun(TimeSpan.FromHours(6)));
        }

        [Fact]
        public void ScheduleGivesTheNextRunTodayOrFromTomorrowsStart()
        {
            var hourly = new Schedule { Start = TimeSpan.FromHours(22), IntervalRepeat = true, IntervalRepeatMinutes = 60 };
            var daily = new Schedule { Start = TimeSpan.FromHours(6) };
            var midnight = new Schedule { Start = TimeSpan.Zero };
            var midnightEvery25 = new Schedule { Start = TimeSpan.Zero, IntervalRepeat = true, IntervalRepeatMinutes = 25 };
            var almostMidnight = new TimeSpan(23, 59, 30);

            Assert.Equal(TimeSpan.FromMinutes(30), hourly.GetTimeUntilNextRun(new TimeSpan(22, 30, 0)));
            Assert.Equal(TimeSpan.FromHours(1), hourly.GetTimeUntilNextRun(TimeSpan.FromHours(23)));
            Assert.Equal(new TimeSpan(6, 30, 0), daily.GetTimeUntilNextRun(new TimeSpan(23, 30, 0)));
            Assert.Equal(TimeSpan.FromHours(24), midnight.GetTimeUntilNextRun(almostMidnight));
            Assert.Equal(new TimeSpan(0, 25, 30), midnightEvery25.GetTimeUntilNextRun(almostMidnight));
        }

        [Fact]
        public void StoreServiceModelReadsAndWritesTheSection()
        {
            Load("<add name=\"Hourly\" start=\"06:00:00\" intervalRepeat=\"60\" />");
            var service = new SubscriptionStoreService(ConfigurationUtil.OverrideConfiguration, Guid.NewGuid(), Guid.NewGuid());
            var synchronisation = service.SubscriptionSynchronisation;
            Assert.Equal(new[] { "East", "West" }, synchronisation.RemoteClusters.Select(cluster => cluster.Name));
            Assert.Equal(new[] { "Store1", "Store2" }, synchronisation.RemoteClusters[0].RemoteStores.Select(store => store.StoreName));
            Assert.Equal(60, synchronisation.Schedules.Single().IntervalRepeat);
            Assert.Equal("/tmp/ssync-state", synchronisation.LocalCluster.SynchronisationStateData.Location);

            var section = (SubscriptionsSynchroniserConfigSection)ConfigurationUtil.GetSection("obrotro.deliveryservices/subscriptionsSynchronisation");
            synchronisation.RemoteClusters.RemoveAt(1);
            synchronisation.RemoteClusters[0].RemoteStores.RemoveAt(0);
            section.Set(synchronisation);
            var written = (SubscriptionSynchronization)section.Get();
            Assert.Equal("East", written.RemoteClusters.Single().Name);
            Assert.Equal(new[] { "Store2" }, written.RemoteClusters[0].RemoteStores.Select(store => store.StoreName));
            Assert.Equal(Obrotro.StoreFront.Model.WindowsServices.Common.AuthenticationMode.Certificate, written.RemoteClusters[0].AuthenticationMode);
            Assert.Throws<NullReferenceException>(() => section.Set(synchronisation.LocalCluster));
        }
    }
}
