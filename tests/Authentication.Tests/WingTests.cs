namespace Authentication.Tests.Wing
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.ProtocolTransition.Client;
    using Obrotro.DeliveryServices.ProtocolTransition.Contract;
    using Obrotro.DeliveryServices.WING;
    using Obrotro.DeliveryServices.WING.Adaptors;
    using Obrotro.DeliveryServices.WING.Configuration;
    using Obrotro.DeliveryServices.WING.Exceptions;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>Protocol transition service the WING client reaches: answers with a fixed handle.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class WingTransitionService : IProtocolTransitionService
    {
        public string LastUpn;

        public IntPtr DoTransitionFromUPN(string upn, uint callerProcessId)
        {
            LastUpn = upn;
            return upn == "nobody@example.test" ? IntPtr.Zero : new IntPtr(1);
        }

        public IntPtr DoTransitionFromCertificate(byte[] certificate, uint callerProcessId)
        {
            return IntPtr.Zero;
        }
    }

    // WING (078) as the web application runs it: its startup module registers the WING manager, built from the
    // wing configuration sections, and the protocol transition client (056) that the Kerberos path resolves.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class WingTests : IDisposable
    {
        private const string Group = "obrotro.deliveryservices";
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-wing-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly WingTransitionService service = new WingTransitionService();
        private readonly ServiceHost host;

        public WingTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/pt");
            listener.Stop();
            host = new ServiceHost(service, address);
            host.AddServiceEndpoint(typeof(IProtocolTransitionService), new BasicHttpBinding(), address);
            host.Open();

            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"" + Group + "\">" +
                "<section name=\"protocolTransitionClient\" type=\"" + typeof(Obrotro.DeliveryServices.ProtocolTransition.Client.Configuration.ProtocolTransitionClientConfigSection).AssemblyQualifiedName + "\" />" +
                "<sectionGroup name=\"wing\">" +
                "<section name=\"wingConfigurations\" type=\"" + typeof(Obrotro.DeliveryServices.Configuration.WING.WingConfigurationSectionHandler).AssemblyQualifiedName + "\" />" +
                "<section name=\"farmsets\" type=\"" + typeof(Obrotro.DeliveryServices.Configuration.WING.Farms.FarmsetsSectionHandler).AssemblyQualifiedName + "\" />" +
                "<section name=\"authentication\" type=\"" + typeof(Obrotro.DeliveryServices.Configuration.WING.Authentication.AuthSectionHandler).AssemblyQualifiedName + "\" />" +
                "<section name=\"broken\" type=\"" + typeof(Obrotro.DeliveryServices.Configuration.WING.WingConfigurationSectionHandler).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></sectionGroup></configSections><" + Group + ">" +
                "<protocolTransitionClient><clientEndpoint uri=\"" + address + "\" authenticationMode=\"none\" /></protocolTransitionClient>" +
                "<wing><wingConfigurations><wingConfiguration name=\"Store\" farmsetName=\"Store\" authenticationName=\"Store\" /></wingConfigurations>" +
                "<farmsets><farmset name=\"Store\"><add name=\"Farm1\" value=\"127.0.0.1,Name=Controller,XMLPort=8080,Transport=HTTP\" /></farmset></farmsets>" +
                "<authentication><settingsGroup name=\"Store\"><add name=\"AuthenticationPoint\" value=\"WebInterface\" /><add name=\"loginDomains\" value=\"EXAMPLE, OTHER\" /></settingsGroup></authentication>" +
                "<broken><wingConfiguration name=\"NoFarmset\" farmsetName=\"Missing\" /></broken></wing></" + Group + "></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
            host.Close();
        }

        [Fact]
        public void StartupModuleRegistersTheWingManagerAndTheProtocolTransitionClient()
        {
            WindsorServiceLocatorInitializer.Initialize();
            new WingStartupModule().RegisterComponents();
            var container = WindsorServiceLocatorInitializer.Locator.Container;

            var wing = container.Resolve<IStaticWrapperManager>("wingManager").GetStaticWrapper("store");
            var transition = container.Resolve<IProtocolTransition>("protocolTransition");

            Assert.Equal(new[] { "Controller" }, wing.Farms.Select(farm => farm.Name));
            Assert.Equal(new[] { "EXAMPLE", "OTHER" }, wing.AuthenticationConfiguration.LoginDomains);
            Assert.IsType<ProtocolTransitionClient>(transition);
            Assert.NotNull(transition.GetIdentity("alice@example.test"));
            Assert.Equal("alice@example.test", service.LastUpn);
            Assert.Null(transition.GetIdentity("nobody@example.test"));
        }

        [Fact]
        public void WingConfigurationErrorsAreReported()
        {
            Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => new WingConfigurationParser(Group + "/wing/broken").CreateWingManager());
            Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => new WingConfigurationParser(Group + "/wing/none").CreateWingManager());
            Assert.Throws<System.Configuration.ConfigurationErrorsException>(() => new WingConfigurationParser(Group + "/wing/farmsets").CreateWingManager());
        }

        [Fact]
        public void ExplicitCredentialsBecomeUpnOrDomainTokens()
        {
            var config = new WingAuthenticationConfiguration { LoginDomains = new System.Collections.Generic.List<string> { "EXAMPLE" }, UPNSuffixes = new System.Collections.Generic.List<string>() };

            var upn = AccessTokenConverter.GetAccessToken("alice@example.test", null, "pw", (string)null, config);
            var slash = (WingUDPAccessToken)AccessTokenConverter.GetAccessToken(@" EXAMPLE \ bob ", null, "pw", (string)null, config);
            var byDefault = (WingUDPAccessToken)AccessTokenConverter.GetAccessToken("carol", "", "pw", "EXAMPLE", config);

            Assert.IsType<WingUPNAccessToken>(upn);
            Assert.Equal("pw", upn.Password);
            Assert.Equal("bob", slash.UserName);
            Assert.Equal("EXAMPLE", byDefault.Domain);
            Assert.Throws<InvalidDomainException>(() => AccessTokenConverter.GetAccessToken("alice@example.test", "EXAMPLE", "pw", (string)null, config));
            Assert.Throws<InvalidDomainException>(() => AccessTokenConverter.GetAccessToken("carol", null, "pw", (string)null, config));
            Assert.Throws<InvalidUPNFormatException>(() => AccessTokenConverter.GetAccessToken("a@b@c", null, "pw", (string)null, config));
            Assert.Throws<BlankUsernameException>(() => AccessTokenConverter.GetAccessToken(@"EXAMPLE\ ", null, "pw", (string)null, config));
        }
    }
}
