namespace Authentication.Tests.FormsProtocolConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration;
    using Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Web.Route.Configuration;
    using Obrotro.StoreFront.Model.Authentication;
    using Xunit;

    /// <summary>
    /// Part 018: the forms protocol section the web application's forms startup module reads, and the
    /// web view's allowed return hosts of the forms-based sections.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class FormsProtocolConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-fp-" + Guid.NewGuid().ToString("N"));

        public FormsProtocolConfigurationTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            ServiceLocator.SetLocatorProvider(null);
            Directory.Delete(folder, true);
        }

        // Hands out the web application's routing settings, as its container does.
        private sealed class RoutingLocator : ServiceLocatorImplBase
        {
            private readonly RoutingSettings routing = new RoutingSettings { HostBaseUrl = "https://store.example.com/Obrotro/Store" };
            protected override object DoGetInstance(Type serviceType, string key) => routing;
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[] { routing };
        }

        [Fact]
        public void ParserReadsTheConfiguredPathsAndNoneFromAMissingSection()
        {
            var file = Path.Combine(folder, "web.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"formsProtocol\" type=\"Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.FormsProtocolConfigSection, Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><formsProtocol templatePath=\"~/App_Data/Templates\" compiledPath=\"~/App_Data/CompiledTemplates\" />" +
                "</obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);

            var settings = new FormsProtocolSettingsParser(null).CreateFormsProtocolSettingsSettings();
            Assert.Equal("~/App_Data/Templates", settings.TemplatePath);
            Assert.Equal("~/App_Data/CompiledTemplates", settings.CompiledPath);
            Assert.Null(new FormsProtocolSettingsParser("obrotro.deliveryservices/absent").CreateFormsProtocolSettingsSettings());
        }

        [Fact]
        public void SectionTakesAndGivesBackTheFormsProtocolModel()
        {
            var section = new FormsProtocolConfigSection();
            section.Set(new FormsProtocol { TemplatePath = "~/t", CompiledPath = "~/c" });

            var model = (FormsProtocol)section.Get();
            Assert.Equal("~/t", model.TemplatePath);
            Assert.Equal("~/c", model.CompiledPath);
            Assert.Throws<NullReferenceException>(() => section.Set(new WebView()));
        }

        [Fact]
        public void WebViewAllowsTheStoreHostAndConfiguredHostsOnly()
        {
            ServiceLocator.SetLocatorProvider(() => new RoutingLocator());
            var element = new WebViewElement();
            element.Set(new WebView { AllowedReturnUrls = new WebViewAllowedUrls { "receiver.example.com" } });

            var settings = element.WebViewSettings;
            Assert.True(settings.IsValidReturnUrl("http://RECEIVER.example.com:8080/Citrix/Return"));
            Assert.True(settings.IsValidReturnUrl("https://store.example.com/"));
            Assert.False(settings.IsValidReturnUrl("https://other.example.com/"));
            Assert.False(settings.IsValidReturnUrl("/Citrix/Return"));
            Assert.False(settings.IsValidReturnUrl(null));
            Assert.Equal("receiver.example.com", Assert.Single(((WebView)element.Get()).AllowedReturnUrls).AllowedUrl);
        }
    }
}
