namespace Framework.Tests.ProtocolTransitionConfiguration
{
    using System;
    using System.IO;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.ProtocolTransition.Configuration;
    using Xunit;

    [Collection("DeliveryServicesConfiguration")]
    public class PTSSettingsConfigurationParserTests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "ds-pts-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        private void WriteConfig(string section)
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"protocolTransitionSettings\" type=\"" +
                typeof(PTSSectionHandler).FullName + ", " + typeof(PTSSectionHandler).Assembly.GetName().Name + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices>" + section + "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);
        }

        [Fact]
        public void CreateSettingsReadsTheDomainHintOfTheDefaultSection()
        {
            WriteConfig("<protocolTransitionSettings domainHint=\"corp.example.test\" />");

            Assert.Equal("corp.example.test", new PTSSettingsConfigurationParser().CreateProtocolTransitionSettings().DomainHint);
            Assert.Equal("corp.example.test", new PTSSettingsConfigurationParser(null).CreateProtocolTransitionSettings().DomainHint);
        }

        [Fact]
        public void MissingSectionOrAttributeGivesAnEmptyDomainHint()
        {
            WriteConfig("<protocolTransitionSettings />");

            Assert.Equal(string.Empty, new PTSSettingsConfigurationParser().CreateProtocolTransitionSettings().DomainHint);
            Assert.Equal(string.Empty, new PTSSettingsConfigurationParser("obrotro.deliveryservices/absent").CreateProtocolTransitionSettings().DomainHint);
        }
    }
}
