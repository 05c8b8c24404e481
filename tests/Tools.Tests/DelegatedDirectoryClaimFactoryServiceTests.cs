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
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Xunit;

namespace Tools.Tests.DelegatedDirectoryClaims
{
    /// <summary>
    /// The delegated directory claim factory (243): its startup module run by the domain services host (146 with
    /// 157's template), and its operations, which search a directory server that isn't here.
    /// </summary>
    public class DelegatedDirectoryClaimFactoryServiceTests : ServiceHostCopy
    {
        const string Sid = "S-1-5-21-1-2-3-1104";
        
        public DelegatedDirectoryClaimFactoryServiceTests() : base("dirclaims-") { }

        /// <summary>The service with the caller's authorization already granted, as the host's endpoint grants it.</summary>
        class AuthorizedFactory : DelegatedDirectoryClaimFactory
        {
            public AuthorizedFactory(string root)
                : base(new DirectoryClaimFactorySettings { LdapRoot = root, UserCategoryName = "person", UserClassName = "user", Serializers = new System.Collections.Generic.Dictionary<string, ISerializer>() },
                       new[] { new ServiceControlSettings { Name = ServiceSettingsName } })
            {
            }

            protected override void Authorize()
            {
            }
        }

        [Fact]
        public void DomainServicesHostOpensTheFactoryWhoseCallsDemandTheFactoryAccessRole()
        {
            var uri = $"net.tcp://127.0.0.1:{FreePort()}/Obrotro/DelegatedDirectoryClaimFactory";
            // 157's template as its deployment copies it; the endpoint moves to a free port, the roles name their groups
            // by SID (Linux can't resolve the groups the deployment creates), the search root names a directory on
            // this machine (an empty root needs a domain-joined machine) and the Kerberos service stays closed.
            var config = new XmlDocument();
            config.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", "Obrotro.DeliveryServices.DomainServices.ServiceHost.exe.config"));
            var endpoint = (XmlElement)config.SelectSingleNode("/configuration/obrotro.deliveryservices/hostedServices/services/add[@name='directoryClaimFactory']/endpoint");
            endpoint.SetAttribute("uri", uri);
            endpoint.SetAttribute("portSharingEnabled", "false");
            foreach (XmlElement role in config.SelectNodes("//hostedServices/services/add/endpoint/authorization/add"))
            {
                role.SetAttribute("windowsGroupSid", "S-1-5-32-545");
            }
            ((XmlElement)config.SelectSingleNode("//hostedServices/services/add[@name='kerberosAuthentication']")).SetAttribute("enabled", "false");
            ((XmlElement)config.SelectSingleNode("/configuration/obrotro.deliveryservices/directoryClaimFactory")).SetAttribute("root", $"LDAP://127.0.0.1:{FreePort()}/DC=example,DC=test");
            config.Save(Path.Combine(dir, Exe + ".config"));

            var info = new ProcessStartInfo("mono-service", $"--no-daemon -l:{dir}/host.lock -d:{dir} {dir}/{Exe}") { UseShellExecute = false };
            using (var host = Process.Start(info))
            {
                try
                {
                    IDelegatedDirectoryClaimFactory service = null;
                    for (var i = 0; service == null; i++)
                    {
                        // Mono's net.tcp channel connects when it is created, so the host is awaited there.
                        try { service = new ChannelFactory<IDelegatedDirectoryClaimFactory>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(uri)).CreateChannel(); }
                        catch (Exception e) when ((e is CommunicationException || e is SocketException) && i < 300) { Thread.Sleep(100); }
                    }

                    // The role is demanded of the caller's Windows identity, which Mono's net.tcp never supplies.
                    Assert.Throws<FaultException>(() => service.CreateDirectoryClaim(Sid, "issuer", "original", new[] { "mail" }));
                }
                finally
                {
                    Process.Start("kill", host.Id.ToString()).WaitForExit();
                    host.WaitForExit(30000);
                }
            }
        }

        [Fact]
        public void ClaimsAreRefusedWithoutAnAccessRoleAndFailuresAnswerNull()
        {
            var entries = new[] { new ServiceControlSettings { Name = DelegatedDirectoryClaimFactory.ServiceSettingsName } };
            var settings = new DirectoryClaimFactorySettings { LdapRoot = "LDAP://127.0.0.1:1/DC=example,DC=test", UserCategoryName = "person", UserClassName = "user" };

            // No access role until the host creates an enabled endpoint: every call is refused.
            Assert.Throws<SecurityException>(() => new DelegatedDirectoryClaimFactory(settings, entries).CreateDirectoryClaim(Sid, "issuer", "original", new[] { "mail" }));
            Assert.Throws<ArgumentOutOfRangeException>(() => new DelegatedDirectoryClaimFactory(settings, new[] { new ServiceControlSettings { Name = "other" } }));

            var service = new AuthorizedFactory($"LDAP://127.0.0.1:{FreePort()}/DC=example,DC=test");
            // The directory can't be reached: the search error is traced, and the claim carries the user's SID alone.
            var claim = service.CreateDirectoryClaim(Sid, "issuer", "original", new[] { "mail", "memberOf" });
            Assert.Equal(DirectoryClaim.ClaimTypeName, claim.ClaimType);
            Assert.Equal(Sid, claim.ClaimValue);
            Assert.Empty(claim.Properties);

            // A failure to build the claim (no SID; no domain controller for the user's domain) is logged and answered with null.
            Assert.Null(service.CreateDirectoryClaim(null, "issuer", "original", new[] { "mail" }));
            Assert.Null(service.CreateDirectoryClaimForAllUserGroups(Sid, "example.test", "issuer", "original", new[] { "memberOf" }, true));
        }
    }
}
