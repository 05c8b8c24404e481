namespace Framework.Tests.ServiceMonitorConfiguration
{
    using System;
    using System.Configuration;
    using System.IO;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.ServiceMonitor.Configuration;
    using Xunit;

    [Collection("DeliveryServicesConfiguration")]
    public class ServiceMonitorSettingsParserTests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "ds-servicemonitor-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        private void WriteConfig(string services)
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"serviceMonitor\" type=\"" +
                typeof(ServiceMonitorSection).FullName + ", " + typeof(ServiceMonitorSection).Assembly.GetName().Name + "\" />" +
                "<section name=\"other\" type=\"System.Configuration.AppSettingsSection, System.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><serviceMonitor>" + services +
                "</serviceMonitor><other /></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);
        }

        [Fact]
        public void CreateSettingsListsTheServicesOfTheDefaultSection()
        {
            WriteConfig("<service name=\"ObrotroCredentialWallet\" /><service name=\"ObrotroSubscriptionsStore\" />");

            var settings = new ServiceMonitorSettingsParser().CreateSettings();

            Assert.Equal(new[] { "ObrotroCredentialWallet", "ObrotroSubscriptionsStore" }, settings.ServiceNames);
        }

        [Fact]
        public void MissingOrForeignSectionAndBadNamesAreRefused()
        {
            WriteConfig("<service name=\"a\" />");

            var missing = Assert.Throws<ConfigurationErrorsException>(() => new ServiceMonitorSettingsParser("obrotro.deliveryservices/absent").CreateSettings());
            Assert.Contains("obrotro.deliveryservices/absent", missing.Message);
            Assert.Throws<ConfigurationErrorsException>(() => new ServiceMonitorSettingsParser("obrotro.deliveryservices/other").CreateSettings());
            Assert.Throws<ArgumentOutOfRangeException>(() => new ServiceMonitorSettingsParser(""));

            WriteConfig("<service name=\"a/b\" />");
            Assert.Throws<ConfigurationErrorsException>(() => new ServiceMonitorSettingsParser().CreateSettings());
        }
    }
}
