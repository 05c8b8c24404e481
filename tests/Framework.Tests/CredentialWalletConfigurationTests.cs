namespace Framework.Tests.CredentialWalletConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using Castle.MicroKernel.Registration;
    using Microsoft.Practices.ServiceLocation;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CredentialWallet.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.StoreFront.Model;
    using Xunit;

    [Collection("DeliveryServicesConfiguration")]
    public sealed class CredentialWalletConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-cw-" + Guid.NewGuid().ToString("N"));

        public CredentialWalletConfigurationTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            ServiceLocator.SetLocatorProvider(null);
            Directory.Delete(folder, true);
        }

        private sealed class Wallet : ICredentialWallet
        {
            public WalletRecord Store(byte[] encryptedPassword, TimeSpan lifetime) => throw new NotSupportedException();
            public Entry this[Index index] => throw new NotSupportedException();
            public void Delete(Index index) => throw new NotSupportedException();
        }

        // The section as the credential wallet feature (CredentialWallet.merge.xml) writes it.
        private string WriteConfig(string wallet)
        {
            var file = Path.Combine(folder, "web.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"credentialWallet\" type=\"Obrotro.DeliveryServices.CredentialWallet.Configuration.CredentialWalletConfigSection, Obrotro.DeliveryServices.CredentialWallet.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><credentialWallet wallet=\"" + wallet + "\" /></obrotro.deliveryservices>" +
                "<system.web><hostingEnvironment shadowCopyBinAssemblies=\"false\" /></system.web></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            return file;
        }

        [Fact]
        public void ParserReadsTheConfiguredWalletAndNoneFromAMissingSection()
        {
            WriteConfig("inMemoryWallet");

            Assert.Equal("inMemoryWallet", new CredentialWalletSettingsConfigurationParser().CreateCredentialWalletSettings().WalletName);
            Assert.Equal("inMemoryWallet", new CredentialWalletSettingsConfigurationParser(null).CreateCredentialWalletSettings().WalletName);
            Assert.Null(new CredentialWalletSettingsConfigurationParser("obrotro.deliveryservices/absent").CreateCredentialWalletSettings().WalletName);
        }

        [Fact]
        public void LocatorHandsOutTheWalletTheSettingsNameOrNull()
        {
            WriteConfig("inMemoryWallet");
            var settings = new CredentialWalletSettingsConfigurationParser().CreateCredentialWalletSettings();
            var wallet = new Wallet();
            var locator = new Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocator("<container/>");
            locator.Container.Register(
                Component.For<CredentialWalletSettings>().Named("credentialWalletSettings").Instance(settings),
                Component.For<ICredentialWallet>().Named("otherWallet").Instance(new Wallet()),
                Component.For<ICredentialWallet>().Named("inMemoryWallet").Instance(wallet));
            ServiceLocator.SetLocatorProvider(() => locator);

            Assert.Same(wallet, CredentialWalletLocator.Wallet);
            settings.WalletName = "missingWallet";
            Assert.Null(CredentialWalletLocator.Wallet);
            settings.WalletName = "";
            Assert.Null(CredentialWalletLocator.Wallet);
        }

        [Fact]
        public void WebServiceReadsTheWalletNameAndSavesItsChange()
        {
            var file = WriteConfig("inMemoryWallet");
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            var service = new StoreFrontWebService(1, "/Obrotro/Store", "Store", config, Guid.Empty, Guid.NewGuid(), new Dictionary<string, string>());

            Assert.Equal("inMemoryWallet", service.CredentialWallet.WalletName);
            service.CredentialWallet.WalletName = "cloudWallet";
            service.Save();

            // Mono's save also writes out the inherited sections, which it can't read back, so the file is read as XML.
            Assert.Equal("cloudWallet", System.Xml.Linq.XDocument.Load(file).Root.Element("obrotro.deliveryservices").Element("credentialWallet").Attribute("wallet").Value);
        }
    }
}
