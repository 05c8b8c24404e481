using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated;
using Obrotro.DeliveryServices.Kerberos.Delegated.Server;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.StoreFront.Model.WindowsServices.Domain;
using Xunit;

namespace Tools.Tests.DelegatedKerberos
{
    /// <summary>
    /// The delegated Kerberos authentication service (048): its startup module run by the domain services
    /// host (146 with 157's template), and its operations, which need Windows' LSA to log a user on.
    /// </summary>
    public class DelegatedKerberosAuthenticationServiceTests : ServiceHostCopy
    {
        public DelegatedKerberosAuthenticationServiceTests() : base("kerberos-") { }

        /// <summary>The service with the caller's authorization already granted, as the host's endpoint grants it.</summary>
        class AuthorizedAuthenticator : DelegatedKerberosAuthenticator
        {
            public AuthorizedAuthenticator(AuthenticationSettings settings)
                : base(settings, new KerberosSettings("example.test"), new[] { new ServiceControlSettings { Name = ServiceSettingsName } })
            {
            }

            protected override void Authorize()
            {
            }
        }

        [Fact]
        public void DomainServicesHostOpensTheServiceWhoseCallsDemandTheAuthenticatorRole()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var uri = $"net.tcp://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}/Obrotro/DelegatedKerberosAuthentication";
            l.Stop();
            // 157's template as its deployment copies it; the endpoint moves to a free port, and the roles name their
            // groups by SID, since Linux can't resolve the groups the deployment creates.
            var config = new XmlDocument();
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "Obrotro.DeliveryServices.DomainServices.ServiceHost.exe.config"));
            var endpoint = (XmlElement)config.SelectSingleNode("/configuration/obrotro.deliveryservices/hostedServices/services/add[@name='kerberosAuthentication']/endpoint");
            endpoint.SetAttribute("uri", uri);
            endpoint.SetAttribute("portSharingEnabled", "false");
            foreach (XmlElement role in config.SelectNodes("//hostedServices/services/add/endpoint/authorization/add"))
            {
                role.SetAttribute("windowsGroupSid", "S-1-5-32-545");
            }
            // 243's directory claim factory, in the same host, searches a directory named here (an empty root needs a domain).
            ((XmlElement)config.SelectSingleNode("/configuration/obrotro.deliveryservices/directoryClaimFactory")).SetAttribute("root", "LDAP://127.0.0.1/DC=example,DC=test");
            config.Save(Path.Combine(dir, Exe + ".config"));

            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    IDelegatedKerberosAuthenticator service = null;
                    for (var i = 0; service == null; i++)
                    {
                        // Mono's net.tcp channel connects when it is created, so the host is awaited there.
                        try { service = new ChannelFactory<IDelegatedKerberosAuthenticator>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(uri)).CreateChannel(); }
                        catch (Exception e) when ((e is CommunicationException || e is SocketException) && i < 300) { Thread.Sleep(100); }
                    }

                    // The role is demanded of the caller's Windows identity, which Mono's net.tcp never supplies.
                    Assert.Throws<FaultException>(() => service.Authenticate("alice@example.test", "EXAMPLE.TEST"));
                }
                finally
                {
                    Process.Start("kill", host.Id.ToString()).WaitForExit();
                    host.WaitForExit(30000);
                }
            }
        }

        [Fact]
        public void AuthenticationFailsClosedWithoutAnAccessRoleOrWhenTheLogonThrows()
        {
            var settings = new AuthenticationSettings { LoggingLevel = AuthenticationSettings.LogLevel.All };
            var entries = new[] { new ServiceControlSettings { Name = DelegatedKerberosAuthenticator.ServiceSettingsName } };

            // No access role until the host creates an enabled endpoint: every call is refused.
            Assert.Throws<SecurityException>(() => new DelegatedKerberosAuthenticator(settings, null, entries).Authenticate("alice@example.test", null));
            Assert.Throws<ArgumentOutOfRangeException>(() => new DelegatedKerberosAuthenticator(settings, null, new[] { new ServiceControlSettings { Name = "other" } }));

            // Here Windows' LSA is missing, so the logon throws: the attempt is logged and answered as a failure.
            var service = new AuthorizedAuthenticator(settings);
            var byName = service.Authenticate("alice@example.test", "EXAMPLE.TEST");
            Assert.Equal(AuthenticationStatus.Failed, byName.AuthenticationStatus);
            Assert.Equal("alice@example.test", byName.UserInfo.UserIdentity);
            Assert.Equal(AuthenticationStatus.Failed, service.AuthenticateCertificate(new byte[] { 1, 2, 3 }).AuthenticationStatus);
            Assert.Throws<ArgumentNullException>(() => service.Authenticate("", null));
        }
    }
}
