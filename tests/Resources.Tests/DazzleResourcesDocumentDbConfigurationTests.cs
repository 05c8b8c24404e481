using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.DocumentDbConfiguration;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Xunit;

namespace Resources.Tests.DazzleResourcesDocumentDbConfiguration
{
    /// <summary>
    /// Part 245: the web application's documentDbSubscriptions section, read by the subscriptions startup module
    /// (through ConfigurationUtil) and read and saved by the store service's model as its DocumentDB store settings.
    /// </summary>
    public class DocumentDbSubscriptionsSectionTests : IDisposable
    {
        private const string SectionPath = "obrotro.deliveryservices/documentDbSubscriptions";
        private readonly string path = Path.Combine(Path.GetTempPath(), "docdb-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(path);
        }

        private void WriteConfig(string section)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='documentDbSubscriptions' type='"
                + typeof(DocumentDbSubscriptionsSection).FullName + ", " + typeof(DocumentDbSubscriptionsSection).Assembly.GetName().Name
                + "' /></sectionGroup></configSections><obrotro.deliveryservices>" + section + "</obrotro.deliveryservices></configuration>");
        }

        private System.Configuration.Configuration Open()
        {
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        [Fact]
        public void WebApplicationReadsTheSectionAndItsDefaults()
        {
            WriteConfig("<documentDbSubscriptions enabled='true' uri='https://127.0.0.1:8081/' privateKey='a2V5' deploymentId='d1' />");
            ConfigurationUtil.ReadConfigurationFromFile(path);
            var section = ConfigurationUtil.GetSection(SectionPath) as DocumentDbSubscriptionsSection;

            Assert.Equal(new object[] { true, "https://127.0.0.1:8081/", "a2V5", "d1" }, new object[] { section.Enabled, section.Uri, section.PrivateKey, section.DeploymentId });

            WriteConfig("<documentDbSubscriptions enabled='false' />");
            ConfigurationUtil.ReadConfigurationFromFile(path);
            section = ConfigurationUtil.GetSection(SectionPath) as DocumentDbSubscriptionsSection;

            Assert.Equal(new object[] { false, "", "", "default" }, new object[] { section.Enabled, section.Uri, section.PrivateKey, section.DeploymentId });
        }

        [Fact]
        public void StoreServiceReadsAndSavesTheDocumentDbSettings()
        {
            WriteConfig("<documentDbSubscriptions enabled='false' uri='https://old.example.com/' privateKey='a2V5' deploymentId='d1' />");
            var service = new StoreService(1, "/Obrotro/Store", "Store", Open(), Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = service.StoreSettings.GetStoreSettingSetting<DocumentDbSettings>();
            Assert.Equal("https://old.example.com/|a2V5|d1|False", string.Join("|", settings.Uri, settings.PrivateKey, settings.DeploymentId, settings.Enabled));

            settings.Enabled = true;
            settings.Uri = "https://new.example.com/";
            service.Save();

            // Mono can't reopen a saved configuration (see tests/Framework.Tests), so the saved file is read as XML.
            var saved = XDocument.Load(path).Descendants("documentDbSubscriptions").Single();
            Assert.Equal("true", saved.Attribute("enabled").Value.ToLowerInvariant());
            Assert.Equal("https://new.example.com/", saved.Attribute("uri").Value);
            Assert.Equal("d1", saved.Attribute("deploymentId").Value);
        }

        [Fact]
        public void SetRefusesNullAndOtherSettings()
        {
            WriteConfig("<documentDbSubscriptions enabled='false' />");
            var section = (DocumentDbSubscriptionsSection)Open().GetSection(SectionPath);

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
        }
    }
}
