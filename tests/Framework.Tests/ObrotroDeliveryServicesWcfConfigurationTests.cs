namespace Framework.Tests.WcfConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.PeerResolvers;
    using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
    using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Wcf.Configuration.Properties;
    using Obrotro.StoreFront.Model.WindowsServices.Common;
    using Xunit;
    using AuthenticationMode = Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.AuthenticationMode;
    using ModelMode = Obrotro.StoreFront.Model.WindowsServices.Common.AuthenticationMode;

    /// <summary>A section holding the part's elements, as the services' own sections do.</summary>
    public sealed class WcfTestSection : ConfigurationSection
    {
        [ConfigurationProperty("endpoint", IsRequired = true)]
        public EndpointElement EndpointSettings => (EndpointElement)this["endpoint"];

        [ConfigurationProperty("resolver")]
        public PeerResolverElement Resolver => (PeerResolverElement)this["resolver"];
    }

    public sealed class WcfConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "wcfconfig-" + Guid.NewGuid().ToString("N"));

        public WcfConfigurationTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private WcfTestSection Load(string body)
        {
            var file = Path.Combine(folder, "app.config");
            File.WriteAllText(file, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""wcfTest"" type=""{typeof(WcfTestSection).AssemblyQualifiedName}"" />
  </configSections>
  <wcfTest>{body}</wcfTest>
</configuration>");
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            return (WcfTestSection)configuration.GetSection("wcfTest");
        }

        [Fact]
        public void ServiceEndpointFromConfigurationGivesItsBindingThrottlingAndRoles()
        {
            var endpoint = Load(@"
<endpoint uri=""net.tcp://127.0.0.1:8090/svc"" transferMode=""Streamed"" portSharingEnabled=""false"" openTimeout=""0.00:00:30"" closeTimeout=""0.00:00:05"" maxConcurrentCalls=""10"" maxConcurrentSessions=""-1"">
  <authentication mode=""certificate""><thumbprints><add name=""peer"" thumbprint=""0AFF10"" /></thumbprints></authentication>
  <authorization>
    <add name=""readers""><thumbprints><add name=""peer"" thumbprint=""0AFF10"" /></thumbprints></add>
    <add name=""admins""><thumbprints><add name=""admin"" thumbprint=""1B2C"" /></thumbprints></add>
  </authorization>
</endpoint>").EndpointSettings.Endpoint;

            Assert.Equal(new Uri("net.tcp://127.0.0.1:8090/svc"), endpoint.Uri);
            Assert.Equal(TimeSpan.FromSeconds(30), endpoint.OpenTimeout);
            Assert.Equal(new[] { "0AFF10" }, endpoint.AuthenticationSettings.CertificateThumbprints);
            Assert.Null(endpoint.AuthenticationSettings.ServerCertificate);
            Assert.Equal(10, endpoint.ThrottlingSettings.MaxConcurrentCalls);
            Assert.Null(endpoint.ThrottlingSettings.MaxConcurrentInstances);
            Assert.Null(endpoint.ThrottlingSettings.MaxConcurrentSessions);

            var binding = Assert.IsType<NetTcpBinding>(endpoint.GetBinding());
            Assert.Equal(SecurityMode.Transport, binding.Security.Mode);
            Assert.Equal(TcpClientCredentialType.Certificate, binding.Security.Transport.ClientCredentialType);
            Assert.Equal(TransferMode.Streamed, binding.TransferMode);
            Assert.Equal(int.MaxValue, binding.MaxReceivedMessageSize);
            Assert.False(binding.PortSharingEnabled);
            Assert.Equal(TimeSpan.FromSeconds(5), binding.CloseTimeout);

            // The first role by default, a named one on demand; thumbprints become hash bytes.
            Assert.Equal("readers", new Authorizer(endpoint).Role);
            var admins = new Authorizer(endpoint, "admins");
            Assert.Equal("admins", admins.Role);
            Assert.Equal(new byte[] { 0x1B, 0x2C }, admins.AuthorizationManager.Roles[1].CertificateThumbprints.Single());
        }

        [Fact]
        public void PlainEndpointTakesTheDefaultsAndARelativeAddressIsRejected()
        {
            var endpoint = Load(@"<endpoint uri=""http://127.0.0.1:8091/svc"" />").EndpointSettings.Endpoint;

            Assert.Equal(AuthenticationMode.windows, endpoint.AuthenticationSettings.Mode);
            Assert.Equal(TimeSpan.FromMinutes(1), endpoint.OpenTimeout);
            Assert.Null(endpoint.TransferMode);
            Assert.Null(endpoint.ThrottlingSettings);
            Assert.Empty(endpoint.AuthorizationManager.Roles);
            Assert.Null(new Authorizer(endpoint).AuthorizationManager);

            var e = Assert.ThrowsAny<ConfigurationException>(() => Load(@"<endpoint uri=""services/svc"" />").EndpointSettings.Endpoint);
            Assert.Contains(Resources.BadlyFormedServiceUri, e.ToString());
        }

        [Fact]
        public void EndpointElementWritesTheModelAndReadsItBack()
        {
            var model = new Endpoint { Uri = new Uri("net.tcp://127.0.0.1:8092/svc"), TransferMode = TransferMode.StreamedResponse };
            model.Authentication.AuthenticationMode = ModelMode.Certificate;
            model.Authentication.ServerCertificate = new ExtendedCertificate("AB12CD", "My", StoreLocation.CurrentUser);
            model.Authentication.Thumbprints.Add(new Thumbprint("store") { ThumbprintValue = "AB12CD" });
            var role = new Role("admins", @"BUILTIN\Administrators") { WindowsGroupSid = "S-1-5-32-544" };
            role.Thumbprints.Add(new Thumbprint("store") { ThumbprintValue = "0AFF" });
            model.Authorization.Roles.Add(role);

            var element = new EndpointElement();
            element.Set(model);
            var read = (Endpoint)element.Get();

            Assert.Equal(model.Uri, read.Uri);
            Assert.Equal(TransferMode.StreamedResponse, read.TransferMode);
            Assert.Equal(ModelMode.Certificate, read.Authentication.AuthenticationMode);
            Assert.Equal("AB12CD", read.Authentication.ServerCertificate.Thumbprint);
            Assert.Equal(StoreLocation.CurrentUser, read.Authentication.ServerCertificate.StoreLocation);
            Assert.Equal("AB12CD", read.Authentication.Thumbprints.Single().ThumbprintValue);
            var readRole = read.Authorization.Roles.Single();
            Assert.Equal(new[] { "admins", @"BUILTIN\Administrators", "S-1-5-32-544", "0AFF" },
                new[] { readRole.Name, readRole.WindowsGroupName, readRole.WindowsGroupSid, readRole.Thumbprints.Single().ThumbprintValue });

            // A configured server certificate that no store holds is a configuration error.
            var e = Assert.Throws<ConfigurationErrorsException>(() => element.Endpoint);
            Assert.Equal(string.Format(Resources.FailedToFindServerAuthenticationCertificateFormat, "My", StoreLocation.CurrentUser, "AB12CD"), e.Message);

            Assert.Throws<NullReferenceException>(() => element.Set(new ClientEndpoint()));
        }

        private static EndpointBase Server(AuthenticationMode mode, params IRoleDefinition[] roles) => new EndpointBase
        {
            Uri = new Uri("net.tcp://127.0.0.1:8093/svc"),
            AuthenticationSettings = new AuthenticationSettingsBase { Mode = mode },
            AuthorizationManager = new AuthorizationManagerBase(roles.ToList()),
        };

        private static RoleDefinitionBase RoleOf(string name, string sid = null) =>
            new RoleDefinitionBase { Name = name, WindowsGroupSid = sid, CertificateThumbprints = new List<byte[]>() };

        [Fact]
        public void AuthorizerChecksThatTheDemandedRoleCanBeAuthorizedUnderTheEndpointsMode()
        {
            Assert.Equal(string.Format(Resources.SecurityNoneNotAllowedFormat, "admins"),
                Assert.Throws<ConfigurationErrorsException>(() => new Authorizer(Server(AuthenticationMode.none, RoleOf("admins")), "admins")).Message);
            Assert.Equal(string.Format(Resources.RoleNotFoundFormat, "Admins"),
                Assert.Throws<ConfigurationErrorsException>(() => new Authorizer(Server(AuthenticationMode.windows, RoleOf("admins", "S-1-5-32-544")), "Admins")).Message);
            Assert.Equal(string.Format(Resources.RoleNotFoundFormat, "admins"),
                Assert.Throws<ConfigurationErrorsException>(() => new Authorizer(Server(AuthenticationMode.windows), "admins")).Message);
            Assert.Equal(string.Format(Resources.CannotAuthorizeWindowsWithoutGroupFormat, "admins"),
                Assert.Throws<ConfigurationErrorsException>(() => new Authorizer(Server(AuthenticationMode.windows, RoleOf("admins")), "admins")).Message);
            Assert.Equal(string.Format(Resources.CannotAuthorizeCertificateWithoutThumbprintsFormat, "admins"),
                Assert.Throws<ConfigurationErrorsException>(() => new Authorizer(Server(AuthenticationMode.certificate, RoleOf("admins", "S-1-5-32-544")))).Message);

            // An open endpoint authorizes nothing, so Demand lets every call through.
            var open = new Authorizer(Server(AuthenticationMode.none, RoleOf("admins")));
            Assert.Null(open.Role);
            open.Demand();
        }

        [Fact]
        public void BindingFollowsTheSchemeAndRejectsModesTheTransportCannotCarry()
        {
            Assert.Equal(Resources.CertificateNotValidForNamedPipes, Assert.Throws<ConfigurationErrorsException>(() =>
                BindingUtil.GetBinding(new Uri("net.pipe://localhost/svc"), AuthenticationMode.certificate, null, null)).Message);
            Assert.Equal(Resources.CertificateNotValidForHttp, Assert.Throws<ConfigurationErrorsException>(() =>
                BindingUtil.GetBinding(new Uri("http://localhost/svc"), AuthenticationMode.certificate, null, null)).Message);
            Assert.Equal(Resources.WindowsNotValidForP2P, Assert.Throws<ConfigurationErrorsException>(() =>
                BindingUtil.GetBinding(new Uri("net.p2p://mesh/svc"), AuthenticationMode.windows, null, null)).Message);
            Assert.Null(BindingUtil.GetBinding(new Uri("ftp://localhost/svc"), AuthenticationMode.none, null, null));

            // Plain http without authentication keeps the default transfer mode and size limit.
            var http = Assert.IsType<BasicHttpBinding>(BindingUtil.GetBinding(new Uri("http://localhost/svc"), AuthenticationMode.none, TransferMode.Streamed, null));
            Assert.Equal(BasicHttpSecurityMode.None, http.Security.Mode);
            Assert.Equal(TransferMode.Buffered, http.TransferMode);
            var windowsHttp = Assert.IsType<BasicHttpBinding>(BindingUtil.GetBinding(new Uri("http://localhost/svc"), AuthenticationMode.windows, null, null));
            Assert.Equal(BasicHttpSecurityMode.TransportCredentialOnly, windowsHttp.Security.Mode);
            Assert.Equal(HttpClientCredentialType.Windows, windowsHttp.Security.Transport.ClientCredentialType);

            var https = Assert.IsType<BasicHttpBinding>(BindingUtil.GetBinding(new Uri("https://localhost/svc"), AuthenticationMode.certificate, null, null));
            Assert.Equal(HttpClientCredentialType.Certificate, https.Security.Transport.ClientCredentialType);
            var wsHttps = Assert.IsType<WSHttpBinding>(BindingUtil.GetBinding(new Uri("https://localhost/svc"), AuthenticationMode.windows, true, null, null));
            Assert.Equal(SecurityMode.Transport, wsHttps.Security.Mode);
            Assert.Equal(SecurityMode.Message, Assert.IsType<WSHttpBinding>(BindingUtil.GetBinding(new Uri("http://localhost/svc"), AuthenticationMode.windows, true, null, null)).Security.Mode);

            // Port sharing is on unless false is given.
            Assert.True(Assert.IsType<NetTcpBinding>(BindingUtil.GetBinding(new Uri("net.tcp://localhost/svc"), AuthenticationMode.none, null, null)).PortSharingEnabled);
            Assert.Equal(NetNamedPipeSecurityMode.Transport,
                Assert.IsType<NetNamedPipeBinding>(BindingUtil.GetBinding(new Uri("net.pipe://localhost/svc"), AuthenticationMode.windows, null, null)).Security.Mode);
        }

        [ServiceContract]
        public interface IPing
        {
            [OperationContract]
            void Ping();
        }

        public class PingService : IPing
        {
            public void Ping()
            {
            }
        }

        [Fact]
        public void HostBehavioursKeepWhatIsAlreadySet()
        {
            Assert.Null(ThrottlingSettings.BuildThrottlingSettings(0, -1, 0));

            var host = new System.ServiceModel.ServiceHost(typeof(PingService));
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentInstances = 7 });
            host.ApplyThrottling(ThrottlingSettings.BuildThrottlingSettings(10, 0, 3));
            var throttling = host.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            Assert.Equal(new[] { 10, 7, 3 }, new[] { throttling.MaxConcurrentCalls, throttling.MaxConcurrentInstances, throttling.MaxConcurrentSessions });

            host.IncludeExceptionDetailInFaults(true);
            host.IncludeExceptionDetailInFaults(false);
            Assert.True(host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults);
        }

        [Fact]
        public void ClientEndpointAndCustomResolverComeFromConfiguration()
        {
            var section = Load(@"
<endpoint uri=""net.tcp://127.0.0.1:8094/svc"" />
<resolver mode=""Custom"">
  <clientEndpoint uri=""net.tcp://127.0.0.1:8095/resolver"" authenticationMode=""none"" clientOpenTimeout=""0.00:00:20"" portSharingEnabled=""false"" />
</resolver>");
            var resolver = section.Resolver.ResolverSettings;
            var client = resolver.ClientEndpoint;

            var clientBinding = Assert.IsType<NetTcpBinding>(client.GetBinding());
            Assert.Same(clientBinding, client.GetBinding());
            Assert.Equal(SecurityMode.None, clientBinding.Security.Mode);
            Assert.False(clientBinding.PortSharingEnabled);
            Assert.Equal(TimeSpan.FromSeconds(20), clientBinding.OpenTimeout);
            Assert.Null(client.ClientCertificate);

            var mesh = new NetPeerTcpBinding();
            ResolverSettingsBase.ApplyResolverSettings(mesh, resolver);
            Assert.Equal(PeerResolverMode.Custom, mesh.Resolver.Mode);
            Assert.Equal(new Uri("net.tcp://127.0.0.1:8095/resolver"), mesh.Resolver.Custom.Address.Uri);
            Assert.Same(clientBinding, mesh.Resolver.Custom.Binding);
        }

        private sealed class PingProxy : ClientBase<IPing>
        {
            public PingProxy(Binding binding, EndpointAddress address) : base(binding, address)
            {
            }
        }

#pragma warning disable CS0618 // the deprecated proxy base is still what the older clients derive from
        private sealed class PingClient : ClientProxyBase35<object, IPing>
        {
            public PingClient() : base(null)
            {
            }

            protected override ClientBase<IPing> CreateClient(IClientEndpoint endpoint) =>
                new PingProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));

            public ClientBase<IPing> Proxy(IClientEndpoint endpoint) => GetClientProxy(endpoint);
        }
#pragma warning restore CS0618

        [Fact]
        public void ClientProxyNeedsACertificateOnlyInCertificateMode()
        {
            var endpoint = new ClientEndpointBase { Uri = new Uri("net.tcp://127.0.0.1:8096/svc"), AuthenticationMode = AuthenticationMode.none, OpenTimeout = TimeSpan.FromSeconds(1), CloseTimeout = TimeSpan.FromSeconds(1), SendTimeout = TimeSpan.FromSeconds(1) };
            Assert.Equal(endpoint.Uri, new PingClient().Proxy(endpoint).Endpoint.Address.Uri);

            var certificateEndpoint = new ClientEndpointBase(endpoint) { AuthenticationMode = AuthenticationMode.certificate };
            Assert.Equal("certificate", Assert.Throws<ArgumentNullException>(() => new PingClient().Proxy(certificateEndpoint)).ParamName);
        }
    }
}
