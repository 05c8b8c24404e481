namespace Authentication.Tests.DirectoryClaimClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Client;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Xunit;
    using XmlClaim = Obrotro.DeliveryServices.Security.Claims.Xml.Claim;

    // The delegated directory claim channel that 065's DelegatedDirectoryClaimFactory (registered by 187's startup module in
    // the web application) calls through; the factory itself needs System.ServiceModel.CacheSetting, which Mono's WCF lacks.
    public sealed class DelegatedDirectoryClaimClientTests
    {
        // Answers with a claim that echoes what arrived: value = sid|domain|searchGC, the issuers, properties as the list sent.
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class Directory : IDelegatedDirectoryClaimFactory
        {
            public XmlClaim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original, IEnumerable<string> requiredProperties)
            {
                return CreateDirectoryClaimForAllUserGroups(userSecurityIdentifier, "-", issuer, original, requiredProperties, false);
            }

            public XmlClaim CreateDirectoryClaimForAllUserGroups(string userSecurityIdentifier, string userDomain, string issuer, string original, IEnumerable<string> requiredProperties, bool searchGC)
            {
                return new XmlClaim
                {
                    ClaimType = "uri:obrotro.deliveryservices.claim.directoryproperties",
                    ClaimValue = userSecurityIdentifier + "|" + userDomain + "|" + searchGC,
                    ValueType = "string",
                    Issuer = issuer,
                    Original = original,
                    Properties = (requiredProperties ?? new string[0]).Select(p => new Obrotro.DeliveryServices.Security.Claims.Xml.ClaimProperty(p, "v")).ToList()
                };
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ProxyPassesEachArgumentInPlaceToTheService()
        {
            var endpoint = new ClientEndpointBase { Uri = new Uri("http://127.0.0.1:" + FreePort() + "/DelegatedDirectoryClaimFactory"), AuthenticationMode = AuthenticationMode.none, OpenTimeout = TimeSpan.FromSeconds(5), CloseTimeout = TimeSpan.FromSeconds(5), SendTimeout = TimeSpan.FromSeconds(5) };
            var host = new ServiceHost(new Directory());
            host.AddServiceEndpoint(typeof(IDelegatedDirectoryClaimFactory), endpoint.GetBinding(), endpoint.Uri);
            host.Open();
            var proxy = new DelegatedDirectoryClaimClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
            try
            {
                var claim = proxy.CreateDirectoryClaim("S-1-5-21-7", "issuer", "original", new[] { "mail", "title" });
                var all = proxy.CreateDirectoryClaimForAllUserGroups("S-1-5-21-8", "example.com", "issuer2", "original2", null, true);

                Assert.Equal("S-1-5-21-7|-|False", claim.ClaimValue);
                Assert.Equal(new[] { "issuer", "original" }, new[] { claim.Issuer, claim.Original });
                Assert.Equal(new[] { "mail", "title" }, claim.Properties.Select(p => p.Name));
                Assert.Equal("S-1-5-21-8|example.com|True", all.ClaimValue);
                Assert.Equal(new[] { "issuer2", "original2" }, new[] { all.Issuer, all.Original });
                Assert.Empty(all.Properties);
            }
            finally
            {
                proxy.Abort();
                host.Abort();
            }
        }
    }
}
