namespace Cloud.Tests.CloudAuthorization
{
    using System;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.Cloud.Authorization;
    using Obrotro.DeliveryServices.Cloud.Authorization.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.StoreFront.Cloud.Authorization.Model;
    using com.obrotro.wing.core.xmlclient.transactions;
    using Private.XML_Protocols.xmlclient.transactions;
    using Xunit;

    /// <summary>The cloud service authorization startup module (193) and the transport factory it installs.</summary>
    [Collection("DeliveryServicesConfiguration")]
    public class CloudServiceAuthorizationStartupModuleTests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "ds-cloudauth-module-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            TransactionTransportSwitch.setTransactionTransportFactory(null);
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        // The web application reads the section at its default path when the module starts.
        [Fact]
        public void InitializeSignsEveryBackEndTransportAndRegistersTheSettings()
        {
            var type = typeof(CloudServiceAuthorizationSection);
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"cloudServiceAuthorization\" type=\"" + type.FullName + ", " + type.Assembly.GetName().Name + "\" /></sectionGroup></configSections>" +
                "<obrotro.deliveryservices><cloudServiceAuthorization enabled=\"true\" instanceId=\"i1\" privateKey=\"a2V5\" serviceName=\"sf\">" +
                "<add serviceUrl=\"https://cloud.example.com/\" /></cloudServiceAuthorization></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);

            new StartupModule().Initialize();

            var headers = TransactionTransportSwitch.getTransactionTransport(true, "https://cloud.example.com/xml").CustomHeaders;
            Assert.StartsWith("Authorization: CWSAuth service=", Assert.Single(headers));
            Assert.IsType<CloudServiceSettingsAppConfigProvider>(
                WindsorServiceLocatorInitializer.Locator.Container.Resolve<ICloudServiceSettingsProvider>(StartupModule.ICloudServiceSettingsProvider));
        }

        // One header a service URL, bound to it and kept; a disabled factory hands out the default transport untouched.
        [Fact]
        public void FactoryKeepsOneHeaderPerUrlAndAddsNoneWhenDisabled()
        {
            int generated = 0;
            var settings = new ServiceSettings { Enabled = true, PrivateKey = "a2V5", ServiceName = "sf" };
            var factory = new CloudServiceAuthorizationTransportFactory(settings, url => "Authorization: " + url + " " + ++generated);

            Assert.Equal("Authorization: https://a/ 1", factory.GetTransactionTransport(true, "https://a/").CustomHeaders.Single());
            Assert.Equal("Authorization: https://b/ 2", factory.GetTransactionTransport(true, "https://b/").CustomHeaders.Single());
            Assert.Equal("Authorization: https://a/ 1", factory.GetTransactionTransport(true, "https://a/").CustomHeaders.Single());

            settings.Enabled = false;
            Assert.Null(factory.GetTransactionTransport(true, "https://c/").CustomHeaders);
            Assert.Equal(2, generated);
            Assert.Throws<ArgumentNullException>(() => new CloudServiceAuthorizationTransportFactory(null));
        }
    }
}
