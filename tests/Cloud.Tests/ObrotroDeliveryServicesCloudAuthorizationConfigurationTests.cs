namespace Cloud.Tests.CloudAuthorizationConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Obrotro.DeliveryServices.Cloud.Authorization.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Cloud.Authorization.Model;
    using Xunit;

    [Collection("DeliveryServicesConfiguration")]
    public class CloudServiceAuthorizationSectionTests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "ds-cloudauth-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        // The web application's configuration, with the section as its startup module reads it.
        private System.Configuration.Configuration WriteConfig(string section)
        {
            var type = typeof(CloudServiceAuthorizationSection);
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"cloudServiceAuthorization\" type=\"" +
                type.FullName + ", " + type.Assembly.GetName().Name + "\" />" +
                "<section name=\"other\" type=\"System.Configuration.AppSettingsSection, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" + section +
                "<other /></obrotro.deliveryservices></configuration>");
            return ConfigurationUtil.ReadConfigurationFromFile(configPath);
        }

        [Fact]
        public void CreateSettingsReadsTheDefaultSectionWithItsUrlsInOrder()
        {
            WriteConfig("<cloudServiceAuthorization enabled=\"true\" instanceId=\"i1\" privateKey=\"a2V5\" serviceName=\"sf\">" +
                        "<add serviceUrl=\"https://b.example.com/\" /><add serviceUrl=\"https://a.example.com/\" /></cloudServiceAuthorization>");

            var settings = new SettingsParser(null).CreateSettings();

            Assert.True(settings.Enabled);
            Assert.Equal("i1", settings.InstanceId);
            Assert.Equal("a2V5", settings.PrivateKey);
            Assert.Equal("sf", settings.ServiceName);
            Assert.Equal(new[] { "https://b.example.com/", "https://a.example.com/" }, settings.ServiceUrls);
        }

        [Fact]
        public void CreateSettingsRefusesAMissingEnabledAnEnabledSectionWithoutKeyOrNameAndAnotherSection()
        {
            WriteConfig("<cloudServiceAuthorization serviceName=\"sf\" />");
            Assert.Throws<ConfigurationErrorsException>(() => new SettingsParser().CreateSettings());

            WriteConfig("<cloudServiceAuthorization enabled=\"true\" serviceName=\"sf\" />");
            Assert.Contains("privateKey", Assert.Throws<ConfigurationErrorsException>(() => new SettingsParser().CreateSettings()).Message);

            WriteConfig("<cloudServiceAuthorization enabled=\"true\" privateKey=\"a2V5\" />");
            Assert.Contains("serviceName", Assert.Throws<ConfigurationErrorsException>(() => new SettingsParser().CreateSettings()).Message);

            var error = Assert.Throws<ConfigurationErrorsException>(() => new SettingsParser("obrotro.deliveryservices/other").CreateSettings());
            Assert.Contains("obrotro.deliveryservices/other", error.Message);
        }

        [Fact]
        public void SetReplacesTheSectionsValuesAndUrlsAndRefusesOtherObjects()
        {
            var configuration = WriteConfig("<cloudServiceAuthorization enabled=\"false\" tenantGuid=\"t1\"><add serviceUrl=\"https://old.example.com/\" /></cloudServiceAuthorization>");
            var section = (CloudServiceAuthorizationSection)configuration.GetSection(CloudServiceAuthorizationSection.DefaultSectionPath);

            Assert.Throws<ArgumentOutOfRangeException>(() => section.Set(new OtherSettings()));

            // A disabled section needs no key or name, and a null list leaves no URLs.
            section.Set(new ServiceSettings { Enabled = false });
            var disabled = (ServiceSettings)section.Get();
            Assert.False(disabled.Enabled);
            Assert.Empty(disabled.ServiceUrls);

            section.Set(new ServiceSettings { Enabled = true, InstanceId = "i2", PrivateKey = "a2V5", ServiceName = "sf", ServiceUrls = new List<string> { "https://new.example.com/" } });
            configuration.Save();

            // Mono can't reopen a saved configuration (see tests/Framework.Tests), so the saved file is read as XML.
            var saved = XDocument.Load(configPath).Root.Element("obrotro.deliveryservices").Element("cloudServiceAuthorization");
            Assert.Equal("true", saved.Attribute("enabled").Value.ToLowerInvariant());
            Assert.Equal("sf", saved.Attribute("serviceName").Value);
            Assert.Equal("t1", saved.Attribute("tenantGuid").Value);
            Assert.Equal(new[] { "https://new.example.com/" }, saved.Elements("add").Select(e => e.Attribute("serviceUrl").Value));
        }

        private class OtherSettings : Obrotro.StoreFrontConfiguration.Interfaces.IConfigObject
        {
        }
    }
}
