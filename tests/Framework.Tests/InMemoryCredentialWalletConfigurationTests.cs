namespace Framework.Tests.CredentialWalletConfiguration
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Xml.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
    using Obrotro.StoreFront.Model.WindowsServices.CredentialWallet;
    using Xunit;

    [Collection("DeliveryServicesConfiguration")]
    public sealed class InMemoryCredentialWalletConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-imcw-" + Guid.NewGuid().ToString("N"));

        public InMemoryCredentialWalletConfigurationTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(folder, true);
        }

        // The section as the credential wallet feature (CredentialWallet.merge.xml) writes it into the service host's config.
        private string WriteConfig(string attributes)
        {
            var file = Path.Combine(folder, "host.exe.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"inMemoryCredentialWallet\" type=\"Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration.InMemoryWalletConfigSection, Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><inMemoryCredentialWallet replicationFactory=\"meshReplicationFactory\" " + attributes + ">" +
                "<endpoint uri=\"net.p2p://Obrotro/CredentialWallet\" /></inMemoryCredentialWallet></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            return file;
        }

        [Fact]
        public void ParserReadsTheFeaturesSectionWithItsDefaults()
        {
            WriteConfig("replicateOnWrite=\"false\"");

            var settings = new InMemoryConfigurationParser().CreateInMemoryCredentialWalletSettings();

            Assert.Equal("meshReplicationFactory", settings.ReplicationFactoryName);
            Assert.Equal(new Uri("net.p2p://Obrotro/CredentialWallet"), settings.Endpoint.Uri);
            Assert.False(settings.ReplicateOnWrite);
            // periodicSync and delayStart default on, so the wallet still replicates.
            Assert.True(settings.Replicate);
            Assert.Equal(TimeSpan.FromMinutes(30), settings.SynchronisationPeriod);
            Assert.True(settings.IsReplicationStartDelayed);
            Assert.Equal(System.ServiceModel.PeerResolvers.PeerResolverMode.Pnrp, settings.ResolverSettings.Mode);
        }

        [Fact]
        public void ReplicationIsOffOnlyWithoutWriteCopiesAndPeriodicSync()
        {
            WriteConfig("replicateOnWrite=\"false\" periodicSync=\"00:00:00\" delayStart=\"00:00:00\"");
            var settings = new InMemoryConfigurationParser(null).CreateInMemoryCredentialWalletSettings();
            Assert.False(settings.Replicate);
            Assert.False(settings.IsReplicationStartDelayed);

            WriteConfig("replicateOnWrite=\"true\" periodicSync=\"00:00:00\"");
            Assert.True(new InMemoryConfigurationParser().CreateInMemoryCredentialWalletSettings().Replicate);

            // A missing section gives settings with nothing to replicate.
            var missing = new InMemoryConfigurationParser("obrotro.deliveryservices/absent").CreateInMemoryCredentialWalletSettings();
            Assert.False(missing.Replicate);
            Assert.Null(missing.Endpoint);
        }

        [Fact]
        public void WalletServiceReadsTheSectionAndSavesItsChange()
        {
            var file = WriteConfig("replicateOnWrite=\"false\"");
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            var service = new CredentialWalletService(config, Guid.Empty, Guid.NewGuid());

            Assert.Equal("meshReplicationFactory", service.InMemoryCredentialWallet.ReplicationFactoryName);
            Assert.Equal(new Uri("net.p2p://Obrotro/CredentialWallet"), service.InMemoryCredentialWallet.Endpoint.Uri);
            service.InMemoryCredentialWallet.ReplicateOnWrite = true;
            service.InMemoryCredentialWallet.SynchronisationPeriod = TimeSpan.FromMinutes(5);
            service.Save();

            // Mono's save also writes out the inherited sections, which it can't read back, so the file is read as XML.
            var section = XDocument.Load(file).Root.Element("obrotro.deliveryservices").Element("inMemoryCredentialWallet");
            Assert.True(bool.Parse(section.Attribute("replicateOnWrite").Value));
            Assert.Equal("00:05:00", section.Attribute("periodicSync").Value);
            Assert.Equal(new Uri("net.p2p://Obrotro/CredentialWallet"), new Uri(section.Element("endpoint").Attribute("uri").Value));
        }
    }
}
