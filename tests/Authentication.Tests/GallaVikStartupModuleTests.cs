namespace Authentication.Tests.GallaVik
{
    using System;
    using System.Collections.Specialized;
    using System.IO;
    using System.Web;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Client;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Parsers;
    using Obrotro.DeliveryServices.Authentication.GallaVik.DefaultStartupModule;
    using Obrotro.DeliveryServices.Authentication.GallaVik.ProtocolChoices;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// Part 014: the GallaVik default startup module and the protocol choice filters it registers,
    /// which offer the GallaVik choice to requests through a trusted gateway in the configured mode.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class GallaVikStartupModuleTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-gvsm-" + Guid.NewGuid().ToString("N"));

        public GallaVikStartupModuleTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(null);
            Directory.Delete(folder, true);
        }

        private void UseConfig(string mode)
        {
            var file = Path.Combine(folder, "web.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"gallaVik\" type=\"Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.GallaVikSection, Obrotro.DeliveryServices.Authentication.GallaVik\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><gallaVik credentialValidationMode=\"" + mode + "\"><gateways>" +
                "<add name=\"ag-east\"><members><add name=\"gw.example.com\" address=\"10.0.0.5\" /></members>" +
                "<webServices><add name=\"Callback1\" uri=\"https://gw.example.com/AuthService.asmx\" /></webServices></add>" +
                "</gateways></gallaVik></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        private static FakeRequest Request(string address, string via)
        {
            var request = new FakeRequest();
            request.ServerVariables.Add("REMOTE_ADDR", address);
            if (via != null) request.Headers.Add("X-Obrotro-Via", via);
            return request;
        }

        [Fact]
        public void StartupModuleRegistersTheFiltersThatOfferTheChoiceThroughAConfiguredGateway()
        {
            UseConfig("password");
            WindsorServiceLocatorInitializer.Initialize();
            new StartupModule().RegisterComponents();

            var passwordRequired = ServiceLocation.GetInstance<IChoiceRequestFilter>("GallaVikRequestFilterPasswordRequired");
            var passwordNotRequired = ServiceLocation.GetInstance<IChoiceRequestFilter>("GallaVikRequestFilterPasswordNotRequired");

            Assert.True(passwordRequired.AddChoiceForRequest(Request("10.0.0.5", "gw.example.com")));
            Assert.False(passwordNotRequired.AddChoiceForRequest(Request("10.0.0.5", "gw.example.com")));
            Assert.IsType<GallaVikProvider>(ServiceLocation.GetInstance<IGallaVikProvider>());
            Assert.IsType<AGClientFactory>(ServiceLocation.GetInstance<IAGClientFactory>());
        }

        [Fact]
        public void PasswordlessFilterRefusesDirectAndUntrustedGatewayRequests()
        {
            UseConfig("auto");
            var settings = new GallaVikSettingsParser().CreateGallaVikSettings();
            var mapper = new GatewayMapperBase(settings);
            var filter = new GallaVikRequestFilter(settings, mapper, false);

            Assert.True(filter.AddChoiceForRequest(Request("10.0.0.5", "gw.example.com")));
            Assert.False(filter.AddChoiceForRequest(Request("192.168.1.1", null)));
            Assert.False(filter.AddChoiceForRequest(Request("10.0.0.5", "other.example.com")));
            Assert.False(new GallaVikRequestFilter(settings, mapper, true).AddChoiceForRequest(Request("10.0.0.5", "gw.example.com")));
        }

        private sealed class FakeRequest : HttpRequestBase
        {
            private readonly NameValueCollection headers = new NameValueCollection();
            private readonly NameValueCollection serverVariables = new NameValueCollection();
            public override NameValueCollection Headers => headers;
            public override NameValueCollection ServerVariables => serverVariables;
        }
    }
}
