namespace Framework.Tests.ConfigurationReplicationConfiguration
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Factories;
    using Xunit;

    [Collection("DeliveryServicesConfiguration")]
    public class ConfigurationReplicationConfigSectionTests : IDisposable
    {
        private const string Endpoint = "<endpoint uri=\"net.tcp://127.0.0.1:8095/Obrotro/ConfigurationReplication\" openTimeout=\"0.00:00:20\"><authentication mode=\"windows\" /></endpoint>";

        private readonly string configPath = Path.Combine(Path.GetTempPath(), "ds-replication-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        // The service host's configuration, as the replication service reads it.
        private System.Configuration.Configuration WriteConfig(string body)
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"replicationService\" type=\"" +
                typeof(ConfigurationReplicationConfigSection).FullName + ", " + typeof(ConfigurationReplicationConfigSection).Assembly.GetName().Name + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><replicationService>" + body +
                "</replicationService></obrotro.deliveryservices></configuration>");
            return ConfigurationUtil.ReadConfigurationFromFile(configPath);
        }

        [Fact]
        public void GetSectionGivesTheServiceEndpointAndItsTcpBinding()
        {
            WriteConfig(Endpoint);

            var endpoint = ConfigurationReplicationConfigSection.GetSection().Endpoint;

            Assert.Equal(new Uri("net.tcp://127.0.0.1:8095/Obrotro/ConfigurationReplication"), endpoint.Uri);
            Assert.Equal(TimeSpan.FromSeconds(20), endpoint.OpenTimeout);
            Assert.IsType<NetTcpBinding>(endpoint.GetBinding());
        }

        [Fact]
        public void GetSectionOfAGivenConfigurationReadsThatConfiguration()
        {
            var configuration = WriteConfig(Endpoint);
            ConfigurationUtil.OverrideConfiguration = null;

            Assert.Equal(8095, ConfigurationReplicationConfigSection.GetSection(configuration).Endpoint.Uri.Port);
        }

        [Fact]
        public void ParserCreatesSettingsFromTheSectionOrWithoutAnEndpoint()
        {
            WriteConfig(Endpoint);

            Assert.Equal(8095, new ConfigurationReplicationSettingsConfigurationParser(null).CreateServiceSettings().Endpoint.Uri.Port);
            Assert.Null(new ConfigurationReplicationSettingsConfigurationParser("obrotro.deliveryservices/absent").CreateServiceSettings().Endpoint);
        }
    }
}
