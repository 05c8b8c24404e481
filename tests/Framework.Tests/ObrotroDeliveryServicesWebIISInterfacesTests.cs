using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Xunit;

namespace Framework.Tests.WebIISInterfaces
{
    /// <summary>
    /// Test double of an IIS implementation: Reload fills the cache the base class searches.
    /// </summary>
    public class CachedIisManager : IISManagerBase
    {
        public override void Reload()
        {
            WebSites.Clear();
            AppPools.Clear();
            var site = new WebSiteBase { Id = 1, Name = "Default Web Site", Applications = new List<IWebApplication>() };
            site.Applications.Add(new TestApplication { WebSite = site, VirtualPath = "/shop", AppPool = "ShopPool" });
            WebSites.Add(site);
            AppPools.Add(new AppPoolBase { Name = "ShopPool", IdentityType = IdentityType.NetworkService });
        }

        public static string DeriveHostname(X509Certificate2 certificate) => GetHostnameDerivedFromCertificate(certificate);
        public static string BaseUrl(string protocol, string host, int port) => GetBaseUrl(protocol, host, port);

        public override string GetDefaultFilePath(IWebSite site, string virtualPath) => throw new NotSupportedException();
        public override IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath) => throw new NotSupportedException();
        public override void DestroyApplication(IWebApplication application) => throw new NotSupportedException();
        public override IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password) => throw new NotSupportedException();
        public override void SetApplicationPool(IWebApplication application, IAppPool pool) => throw new NotSupportedException();
        public override void SetApplicationPoolRestartProperties(IAppPool pool, TimeSpan periodicRestartTime, TimeSpan[] periodicRestartSchedule) => throw new NotSupportedException();
        public override void StartApplicationPool(string pool) => throw new NotSupportedException();
        public override void StopApplicationPool(string pool) => throw new NotSupportedException();
        public override IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath, string diskPath) => throw new NotSupportedException();
        public override void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath) => throw new NotSupportedException();
        public override bool CheckIfVirtualPathIsFree(long siteId, string virtualPath) => throw new NotSupportedException();
        public override bool GetAspNetEnabled() => throw new NotSupportedException();
        public override void RemoveLocationPaths(IWebSite webSite, IList<string> paths) => throw new NotSupportedException();
        public override void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath) => throw new NotSupportedException();
        public override void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder, string applicationVirtualPath) => throw new NotSupportedException();
        public override string GetSiteRedirect(long siteId) => throw new NotSupportedException();
        public override void SetSiteRedirect(long siteId, string destination) => throw new NotSupportedException();

        private class TestApplication : WebApplicationBase
        {
            public override void SetFolderAuthFlags(string path, AuthFlags flags, Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata = null) { }
            public override void SetFileAuthFlags(string path, AuthFlags flags) { }
            public override void SetVirtualFolderAuthFlags(string path, AuthFlags flags) { }
            public override void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments) { }
        }
    }

    public class IisManagerTests
    {
        [Fact]
        public void FactoryLoadsConfiguredManagerAndReloadsIt()
        {
            try
            {
                IisManagerFactory.AssemblyPath = typeof(CachedIisManager).Assembly.Location;
                IisManagerFactory.IisManagerType = typeof(CachedIisManager).FullName;

                IIISManager manager = IisManagerFactory.Create();

                Assert.NotNull(manager);
                Assert.Equal("Default Web Site", Assert.Single(manager.Sites).Name);
                Assert.Equal("ShopPool", Assert.Single(manager.ApplicationPools).Name);
            }
            finally
            {
                IisManagerFactory.ResetDefaultImplementation();
            }
        }

        [Fact]
        public void FactoryGivesNullWhenNothingIsConfigured()
        {
            IisManagerFactory.ResetDefaultImplementation();
            Assert.Null(IisManagerFactory.Create());
        }

        [Fact]
        public void FindApplicationMatchesPathIgnoringCaseAndChecksItsArguments()
        {
            var manager = new CachedIisManager();
            manager.Reload();

            Assert.Equal("ShopPool", manager.FindApplication(1, "/SHOP").AppPool);
            Assert.Null(manager.FindApplication(1, "/other"));
            Assert.Null(manager.FindApplication(2, "/shop"));
            Assert.Throws<ArgumentNullException>(() => manager.FindApplication(1, ""));
            var error = Assert.Throws<FormatException>(() => manager.FindApplication(1, "/shop/"));
            Assert.StartsWith("Provided virtualPath /shop/ doesn't appear valid.", error.Message);
        }

        [Fact]
        public void FindAppPoolIgnoresCase()
        {
            var manager = new CachedIisManager();
            manager.Reload();

            Assert.Equal(IdentityType.NetworkService, manager.FindAppPool("shoppool").IdentityType);
            Assert.Null(manager.FindAppPool("Other"));
        }

        [Fact]
        public void AppPoolExceptionsNameThePool()
        {
            Assert.Equal("No application pool found at Shop.", new AppPoolNotFoundException("Shop").Message);
            Assert.Equal("App pool Shop already exists.", new AppPoolAlreadyExistsException("Shop").Message);
        }

        private const string WildcardCertificate = "MIIBiDCCAS2gAwIBAgIUHgB5IAaTuWoTr3R6omvey0nQR84wCgYIKoZIzj0EAwIwGDEWMBQGA1UEAwwNKi5leGFtcGxlLmNvbTAgFw0yNjEyMTMyMjMzMjNaGA8yMTI2MTExOTIyMzMyM1owGDEWMBQGA1UEAwwNKi5leGFtcGxlLmNvbTBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABCfavOZRAsT2i7LGK1TeF4I6g2AG3JtJ6xyMsOs2QihSl5Z+QDeBR9P3136CHz5FEhT4M+bXiW30O5yAUshmyhyjUzBRMB0GA1UdDgQWBBQ2UJJxTPb14ZSemWXngNs5NlsiVjAfBgNVHSMEGDAWgBQ2UJJxTPb14ZSemWXngNs5NlsiVjAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0kAMEYCIQCSmpBh00YBRr2arq1gK65Zr2/2JP23q16YcjCDanrz9gIhAJ3PF5RCNRCkOXvRPukGEdVkfwD+6N3o8ZDF9VQUFIU6";
        private const string FixedHostCertificate = "MIIBjTCCATOgAwIBAgIUQVrQrgsCnslHf4MIAa8hUUTF3UEwCgYIKoZIzj0EAwIwGzEZMBcGA1UEAwwQc2hvcC5leGFtcGxlLmNvbTAgFw0yNjEyMTMyMjMzMjNaGA8yMTI2MTExOTIyMzMyM1owGzEZMBcGA1UEAwwQc2hvcC5leGFtcGxlLmNvbTBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABEuzYbrtA9vd35RCNtCOFQ/jgO0kDHXd9U626R4RNPoaIzntGUwDh82lO17MYwLWW+Q2A9azGb0xN+rRS2k9OK+jUzBRMB0GA1UdDgQWBBQ2ojOdUTIjhpoQYwnXrPttE0M3CTAfBgNVHSMEGDAWgBQ2ojOdUTIjhpoQYwnXrPttE0M3CTAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0gAMEUCIARPbMbAKJS1mmz+d2JTRlxONsnJnZ4cyeeMu3/CpB8KAiEA55q+RAeFFA4y3N1q0XncUZIInc1wBrkrJhPiqF+LWHQ=";
        private const string TwoWildcardsCertificate = "MIIBjjCCATWgAwIBAgIUbKuSZe3tDnhdR6XjNLJMdjDonqowCgYIKoZIzj0EAwIwHDEaMBgGA1UEAwwRYSpiKmMuZXhhbXBsZS5jb20wIBcNMjYxMjEzMjIzMzIzWhgPMjEyNjExMTkyMjMzMjNaMBwxGjAYBgNVBAMMEWEqYipjLmV4YW1wbGUuY29tMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEqTmeoZTof7Gu+vGOEh/yc9tK2LPGmGhD8wc0pssW9wtGDDF9PCtMHhfmRXs9b1POyjQlNX4Mul2RhZzvyNfo3qNTMFEwHQYDVR0OBBYEFKTk4VtkKw5uiQAXnsrZkc6S+Ho9MB8GA1UdIwQYMBaAFKTk4VtkKw5uiQAXnsrZkc6S+Ho9MA8GA1UdEwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDRwAwRAIgc6fa27bz1CP/0zRuChc2RnvxFhqcKvOOBZre2Ttvlz4CIALdjw2+tPkduxPMcyiqKGl90EMCwh0+EOYZHHckymUI";

        [Fact]
        public void HostnameIsDerivedFromCertificateName()
        {
            var hostname = ServerInfo.LocalServer.Hostname;

            Assert.Equal(hostname + ".example.com", CachedIisManager.DeriveHostname(Certificate(WildcardCertificate)));
            Assert.Equal("shop.example.com", CachedIisManager.DeriveHostname(Certificate(FixedHostCertificate)));
            Assert.Null(CachedIisManager.DeriveHostname(Certificate(TwoWildcardsCertificate)));
            Assert.Null(CachedIisManager.DeriveHostname(null));
        }

        [Fact]
        public void BaseUrlDropsDefaultPortAndKeepsOthers()
        {
            Assert.Equal("https://shop.example.com", CachedIisManager.BaseUrl("https", "shop.example.com", 443));
            Assert.Equal("http://shop.example.com:8080", CachedIisManager.BaseUrl("http", "shop.example.com", 8080));
        }

        private static X509Certificate2 Certificate(string base64) => new X509Certificate2(Convert.FromBase64String(base64));
    }

    public class IisRulesTests
    {
        [Theory]
        [InlineData("/", true)]
        [InlineData("/a/b", true)]
        [InlineData(null, false)]
        [InlineData("a", false)]
        [InlineData("/a/", false)]
        [InlineData("/a//b", false)]
        [InlineData("/a?b", false)]
        public void VirtualPathSyntax(string path, bool wellFormed)
        {
            Assert.Equal(wellFormed, path.IsWellFormedVirtualPath());
        }

        [Fact]
        public void AuthFlagsFromLongDropsUndeclaredBitsAndRejectsOutOfRange()
        {
            Assert.Equal(AuthFlags.AuthAnonymous | AuthFlags.AuthBasic | AuthFlags.AuthNTLM, AuthFlagsExtensions.FromLong(0x0F));
            Assert.Equal(0xD7, (int)AuthFlagsExtensions.FromLong(0xFF));
            Assert.Throws<ArgumentOutOfRangeException>(() => AuthFlagsExtensions.FromLong(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => AuthFlagsExtensions.FromLong((long)int.MaxValue + 1));
        }

        [Fact]
        public void AuthFlagChecksTestSingleBits()
        {
            var flags = AuthFlags.AuthBasic | AuthFlags.AuthCertificate;

            Assert.True(flags.IsBasicEnabled());
            Assert.True(flags.IsCertificateEnabled());
            Assert.False(flags.IsAnonymousEnabled());
            Assert.False(flags.IsNoneEnabled());
            Assert.True(AuthFlags.None.IsNoneEnabled());
            Assert.False(AuthFlagsExtensions.IsFlagSet(AuthFlags.AuthBasic, flags));
        }

        [Fact]
        public void AppPoolChecksMatchExactly()
        {
            var pool = new AppPoolBase { IdentityType = IdentityType.LocalService, ManagedRuntimeVersion = "v4.0" };

            Assert.True(pool.IsLocalService());
            Assert.False(pool.IsLocalSystem());
            Assert.True(pool.IsAspNet4Runtime());
            pool.ManagedRuntimeVersion = "v4.0.30319";
            Assert.False(pool.IsAspNet4Runtime());
        }

        [Fact]
        public void BindingProtocolIsHttpOrHttps()
        {
            var binding = new WebSiteBindingBase { Protocol = "https" };

            Assert.Equal("https", binding.Protocol);
            Assert.Throws<ArgumentOutOfRangeException>(() => binding.Protocol = "HTTP");
            Assert.Throws<ArgumentOutOfRangeException>(() => binding.Protocol = "net.tcp");
        }
    }
}
