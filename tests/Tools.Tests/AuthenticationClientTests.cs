using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Authentication;
using Xunit;
using Client = AuthenticationClient;

namespace Tools.Tests.AuthenticationClientTool
{
    /// <summary>
    /// The authentication client (002) through its Main: the Kerberos sign-on through the delegated service its
    /// shipped configuration names (moved to a free port here), and its argument rules. Its explicit sign-on
    /// builds 160's DelegatedExplicitAuthenticator, which needs WCF's CacheSetting, missing from Mono.
    /// </summary>
    public class AuthenticationClientTests : IDisposable
    {
        const string Certificate = "MIIBdjCCARugAwIBAgIUAXCUiB/8xn6eux3AWNXv42BfBrkwCgYIKoZIzj0EAwIwEDEOMAwGA1UEAwwFYWxpY2UwHhcNMjYxMjE0MDI1NzMxWhcNMzYxMjExMDI1NzMxWjAQMQ4wDAYDVQQDDAVhbGljZTBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABIaxOKAqsJoC93WbFkecMEtTKTpWZ8g12UtTR5F+fYi4Gq3eSy4PXGn2p9AzjUSFiJNhrKkoe4koCTVhorvnpxWjUzBRMB0GA1UdDgQWBBTJDP6NzlmHoadogLIPjGhUBoiWRzAfBgNVHSMEGDAWgBTJDP6NzlmHoadogLIPjGhUBoiWRzAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0kAMEYCIQDSq1VSLFMsshMq5e6kr89gNGeqi05PxMx2V1KqzDCamQIhAJQH9uZ/Us9a+r12dpgaxAGfcomFArfM3NSW9H832AdP";
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "authclient-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly Service service = new Service();
        readonly ServiceHost host;

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        class Service : IDelegatedKerberosAuthenticator
        {
            public string Upn, Realm;
            public byte[] Certificate;

            public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm)
            {
                Upn = userPrincipalName;
                Realm = clientRealm;
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, UserInfo = UserInfo.Parse(userPrincipalName) };
            }

            public AuthenticationResult AuthenticateCertificate(byte[] userCertificate)
            {
                Certificate = userCertificate;
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedAccountDisabled, UserInfo = new UserInfo() };
            }
        }

        public AuthenticationClientTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var uri = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/Obrotro/DelegatedKerberosAuthentication";
            listener.Stop();
            var config = new XmlDocument();
            config.Load(typeof(Client.Program).Assembly.Location + ".config");
            var endpoint = (XmlElement)config.SelectSingleNode("//delegatedKerberosAuthentication/clientEndpoint");
            endpoint.SetAttribute("uri", uri);
            endpoint.SetAttribute("authenticationMode", "none");
            endpoint.SetAttribute("portSharingEnabled", "false");
            config.Save(Path.Combine(dir, "client.config"));
            ConfigurationUtil.OverrideConfiguration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(dir, "client.config") }, ConfigurationUserLevel.None);
            host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(IDelegatedKerberosAuthenticator), new NetTcpBinding(SecurityMode.None), uri);
            host.Open();
        }

        public void Dispose()
        {
            host.Abort();
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(dir, true);
        }

        static string Run(params string[] args)
        {
            var output = new StringWriter();
            var old = Console.Out;
            Console.SetOut(output);
            try
            {
                Client.Program.Main(args);
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        [Fact]
        public void KerberosSignsOnByUserNameOrElseByCertificate()
        {
            var certificate = Path.Combine(dir, "user.cer");
            File.WriteAllBytes(certificate, Convert.FromBase64String(Certificate));

            Assert.Contains("resulted in: Success", Run("-A:KERBEROS", "-u:alice@example.test", "-r:EXAMPLE.TEST", "-c:" + certificate));
            Assert.Equal(new[] { "alice@example.test", "EXAMPLE.TEST" }, new[] { service.Upn, service.Realm });
            Assert.Null(service.Certificate);

            Assert.Contains("resulted in: FailedAccountDisabled", Run("-a:kerberos", "-c:" + certificate));
            Assert.Equal(Convert.FromBase64String(Certificate), service.Certificate);
        }

        [Theory]
        [InlineData("-a:kerberos", "-c:/nonexistent/user.cer")]
        [InlineData("-a:explicit", "-u:alice")]
        [InlineData("-u:alice", "-p:")]
        public void InvalidArgumentsShowTheUsageAndCallNoService(params string[] args)
        {
            Assert.StartsWith("Usage: AuthenticationClient", Run(args));
            Assert.Null(service.Upn);
        }

        [Fact]
        public void ArgumentsTakeTheFirstOfEachSwitchAndKerberosOnlyByName()
        {
            var arguments = Client.Arguments.Parse(new[] { "-U:bob", "-u:carol", "-P:a b", "-a:explicit", "-a:kerberos" });

            Assert.Equal(Client.AuthenticationType.explicitAuthentication, arguments.AuthenticationType);
            Assert.Equal(new[] { "bob", "a b" }, new[] { arguments.User, arguments.Password });
            Assert.Null(arguments.ClientRealm);
            Assert.Throws<ArgumentOutOfRangeException>(() => Client.Program.Main(new string[0]));
        }
    }
}
