namespace Authentication.Tests.Kerberos
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Configuration;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
    using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Xunit;

    /// <summary>Delegated Kerberos service the client talks to in these tests; faults when told to.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class FakeDelegatedKerberosService : IDelegatedKerberosAuthenticator
    {
        public bool Fault;
        public string LastRealm;
        public byte[] LastCertificate;

        public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm)
        {
            LastRealm = clientRealm;
            return Answer(userPrincipalName);
        }

        public AuthenticationResult AuthenticateCertificate(byte[] userCertificate)
        {
            LastCertificate = userCertificate;
            return Answer("cert@example.test");
        }

        private AuthenticationResult Answer(string upn)
        {
            if (Fault)
            {
                throw new FaultException("logon failed");
            }

            return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, UserInfo = UserInfo.Parse(upn) };
        }
    }

    // Kerberos sign-on (147): the delegated client through its configured endpoint, the domain hint section, the error texts.
    public class KerberosAuthenticationTests : IDisposable
    {
        private const string Certificate = "MIIBdjCCARugAwIBAgIUAXCUiB/8xn6eux3AWNXv42BfBrkwCgYIKoZIzj0EAwIwEDEOMAwGA1UEAwwFYWxpY2UwHhcNMjYxMjE0MDI1NzMxWhcNMzYxMjExMDI1NzMxWjAQMQ4wDAYDVQQDDAVhbGljZTBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABIaxOKAqsJoC93WbFkecMEtTKTpWZ8g12UtTR5F+fYi4Gq3eSy4PXGn2p9AzjUSFiJNhrKkoe4koCTVhorvnpxWjUzBRMB0GA1UdDgQWBBTJDP6NzlmHoadogLIPjGhUBoiWRzAfBgNVHSMEGDAWgBTJDP6NzlmHoadogLIPjGhUBoiWRzAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0kAMEYCIQDSq1VSLFMsshMq5e6kr89gNGeqi05PxMx2V1KqzDCamQIhAJQH9uZ/Us9a+r12dpgaxAGfcomFArfM3NSW9H832AdP";
        private readonly FakeDelegatedKerberosService service = new FakeDelegatedKerberosService();
        private readonly string config = Path.Combine(Path.GetTempPath(), "kerberos-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly ServiceHost host;

        public KerberosAuthenticationTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string uri = "net.tcp://127.0.0.1:" + port + "/kerberos";
            File.WriteAllText(config, $@"<configuration>
  <configSections>
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""kerberosAuthentication"" type=""{typeof(KerberosSectionHandler).AssemblyQualifiedName}"" />
      <section name=""delegatedKerberosAuthentication"" type=""{typeof(DelegatedKerberosAuthenticationClientConfigSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <obrotro.deliveryservices>
    <kerberosAuthentication domainHint=""example.test"" />
    <delegatedKerberosAuthentication><clientEndpoint uri=""{uri}"" authenticationMode=""none"" portSharingEnabled=""false"" /></delegatedKerberosAuthentication>
  </obrotro.deliveryservices>
</configuration>");
            ConfigurationUtil.OverrideConfiguration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = config }, ConfigurationUserLevel.None);
            host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IDelegatedKerberosAuthenticator), new NetTcpBinding(SecurityMode.None), uri);
            host.Open();
        }

        public void Dispose()
        {
            host.Close();
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(config);
        }

        private static DelegatedKerberosAuthenticator Client() =>
            new DelegatedKerberosAuthenticator(new DelegatedKerberosAuthenticationClientSettingsParser().CreateDelegatedAuthenticationClientSettings());

        [Fact]
        public void DelegatedClientAuthenticatesThroughTheConfiguredService()
        {
            var byName = Client().Authenticate("alice@example.test", "EXAMPLE.TEST");
            var cert = new X509Certificate2(Convert.FromBase64String(Certificate));
            var byCertificate = Client().Authenticate(cert);

            Assert.Equal(AuthenticationStatus.Success, byName.AuthenticationStatus);
            Assert.Equal("alice@example.test", byName.UserInfo.UserPrincipalName);
            Assert.Equal("EXAMPLE.TEST", service.LastRealm);
            Assert.Equal(AuthenticationStatus.Success, byCertificate.AuthenticationStatus);
            Assert.Equal(cert.RawData, service.LastCertificate);
        }

        [Fact]
        public void DelegatedClientTurnsServiceFaultIntoServiceProviderFailure()
        {
            service.Fault = true;

            var result = Client().Authenticate("bob@example.test");

            Assert.Equal(AuthenticationStatus.ServiceProviderFailure, result.AuthenticationStatus);
            Assert.Equal("bob@example.test", result.UserInfo.UserIdentity);
        }

        [Fact]
        public void KerberosSettingsParserReadsDomainHintOrNone()
        {
            Assert.Equal("example.test", new KerberosSettingsParser().CreateKerberosSettings().DomainHint);
            Assert.Null(new KerberosSettingsParser("obrotro.deliveryservices/missing").CreateKerberosSettings().DomainHint);
        }

        [Fact]
        public void LocalizedErrorsNameTheStatusWithItsText()
        {
            var disabled = KerberosAuthenticator.GetLocalizedError(AuthenticationStatus.FailedAccountDisabled, CultureInfo.InvariantCulture);

            Assert.StartsWith("FailedAccountDisabled:", disabled);
            Assert.True(disabled.Length > "FailedAccountDisabled:".Length);
            Assert.Null(KerberosAuthenticator.GetLocalizedError(AuthenticationStatus.SuccessInExpiryPeriod, null));
            Assert.StartsWith("UnknownFailure:", KerberosAuthenticator.GetLocalizedError(AuthenticationStatus.ServiceProviderFailure, null));
        }
    }
}
