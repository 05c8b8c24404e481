namespace Framework.Tests.SubscriptionsStoreClientConfiguration
{
    using System;
    using System.Configuration;
    using System.IO;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;
    using Obrotro.StoreFront.Model.Store;
    using Xunit;

    // The subscriptions store client's settings as the Dazzle resources startup module (042) registers them,
    // and the section as the store's configuration manager (163) reads and writes it.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class SubscriptionsStoreClientConfigurationTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-ssclient-" + Guid.NewGuid().ToString("N") + ".config");

        public SubscriptionsStoreClientConfigurationTests()
        {
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"subscriptionsStoreClient\" type=\"" + typeof(SubscriptionsStoreClientConfigSection).AssemblyQualifiedName + "\" />" +
                "<section name=\"otherSection\" type=\"" + typeof(AppSettingsSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" +
                "<subscriptionsStoreClient enabled=\"false\"><clientEndpoint uri=\"net.pipe://localhost/Obrotro/Subscriptions/Store\" authenticationMode=\"none\" /></subscriptionsStoreClient>" +
                "<otherSection /></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        [Fact]
        public void ParserReadsTheDefaultSectionAndDisabledSettingsFromAForeignOne()
        {
            var settings = new SubscriptionsStoreClientSettingsParser().CreateClientSettings();
            var foreign = new SubscriptionsStoreClientSettingsParser("obrotro.deliveryservices/otherSection").CreateClientSettings();

            Assert.False(settings.Enabled);
            Assert.Equal(new Uri("net.pipe://localhost/Obrotro/Subscriptions/Store"), settings.Endpoint.Uri);
            Assert.False(foreign.Enabled);
            Assert.Null(foreign.Endpoint);
        }

        [Fact]
        public void SectionGetAndSetCarryTheModelAndRefuseOtherTypes()
        {
            var section = (SubscriptionsStoreClientConfigSection)ConfigurationUtil.GetSection("obrotro.deliveryservices/subscriptionsStoreClient");
            var model = (SubscriptionStoreClient)section.Get();
            model.Enabled = true;
            model.ClientEndpoint.Uri = new Uri("net.pipe://localhost/Other");

            section.Set(model);

            Assert.True(section.Enabled);
            Assert.Equal(new Uri("net.pipe://localhost/Other"), section.ClientEndpoint.Uri);
            Assert.Throws<NullReferenceException>(() => section.Set(model.ClientEndpoint));
        }
    }
}
