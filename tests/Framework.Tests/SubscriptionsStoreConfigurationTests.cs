namespace Framework.Tests.SubscriptionsStoreConfiguration
{
    using System;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsStore.Configuration;
    using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Factories;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Xunit;

    // The subscriptions store service's stores as its startup module (273) reads them from the service host's
    // configuration, and the section as the store service's configuration model (163) reads and writes it.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class SubscriptionsStoreConfigurationTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-sstore-" + Guid.NewGuid().ToString("N") + ".config");

        public SubscriptionsStoreConfigurationTests()
        {
            Environment.SetEnvironmentVariable("DS_SSTORE_TEST", "/tmp/stores");
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"subscriptionStores\" type=\"" + typeof(SubscriptionStoresConfigSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><subscriptionStores><dataStores>" +
                "<add name=\"Store1\" location=\"%DS_SSTORE_TEST%/Store1\"><replication replicate=\"true\">" +
                "<endpoint uri=\"net.p2p://Obrotro/Store1\"><authentication mode=\"none\" /></endpoint></replication></add>" +
                "<add name=\"Store2\" location=\"%DS_SSTORE_TEST%/Store2\" flush=\"00:01:00\" />" +
                "</dataStores></subscriptionStores></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        [Fact]
        public void ParserGivesTheHostsStoresByNameAndNoneWithoutTheSection()
        {
            var settings = new SubscriptionStoresSettingsConfigurationParser().CreateSubscriptionStoresSettings().DictionarySettings;
            var missing = new SubscriptionStoresSettingsConfigurationParser("obrotro.deliveryservices/noSuchSection").CreateSubscriptionStoresSettings();

            Assert.Equal(new[] { "Store1", "Store2" }, settings.Keys.OrderBy(key => key));
            Assert.Equal("/tmp/stores/Store1", settings["Store1"].Location);
            Assert.True(settings["Store1"].ReplicationSettings.Replicate);
            Assert.Equal(TimeSpan.FromMinutes(1), settings["Store2"].FlushInterval);
            Assert.Empty(missing.DictionarySettings);
        }

        [Fact]
        public void StoreServiceModelReadsTheSectionWhichTakesOnlyDataStores()
        {
            var service = new SubscriptionStoreService(ConfigurationUtil.OverrideConfiguration, Guid.NewGuid(), Guid.NewGuid());
            Assert.Equal(new[] { "Store1", "Store2" }, service.SubscriptionDataStores.Select(store => store.Name));
            Assert.Equal("%DS_SSTORE_TEST%/Store1", service.SubscriptionDataStores[0].Location);

            var section = (SubscriptionStoresConfigSection)ConfigurationUtil.GetSection("obrotro.deliveryservices/subscriptionStores");
            Assert.Equal("subscriptionStores", section.SectionName);
            section.Set(new ReplicatedDataStores { service.SubscriptionDataStores[1] });
            Assert.Equal(new[] { "Store2" }, ((ReplicatedDataStores)section.Get()).Select(store => store.Name));
            Assert.Throws<NullReferenceException>(() => section.Set(service.SubscriptionDataStores[0]));
        }
    }
}
