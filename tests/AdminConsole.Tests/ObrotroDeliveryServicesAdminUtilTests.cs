using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.Enum;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.Registry;
using Obrotro.DeliveryServices.Admin.Utils.Types;
using Xunit;

namespace AdminConsole.Tests.AdminUtil
{
    public interface IWidget { string Made { get; } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TestPluginAttribute : Attribute { }

    [TestPlugin]
    public class Widget : IWidget
    {
        public Widget() { Made = "default"; }
        public Widget(IAssemblyHelper helper) { Made = "injected"; }
        public string Made { get; private set; }
    }

    [TestPlugin]
    public class NotAWidget { }

    public sealed class RecordingLogger : NullLogger, ILogger
    {
        public readonly List<string> Logged = new List<string>();
        void ILogger.LogException(Exception ex, string message, int eventId) { Logged.Add(message); }
    }

    /// <summary>IoC, Logger and SystemTime are static, so these classes never run side by side.</summary>
    [CollectionDefinition("AdminUtil statics", DisableParallelization = true)]
    public sealed class AdminUtilStatics { }

    [Collection("AdminUtil statics")]
    public class IoCTests : IDisposable
    {
        public IoCTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
        }

        public void Dispose() { IoC.SetContainer(null); }

        [Fact]
        public void ContainerControlledRegistrationGivesOneSharedInstance()
        {
            IoC.RegisterType<IRegistryHelper, RegistryHelper>(new ContainerControlledLifetimeManager(), false);
            var first = IoC.Resolve<IRegistryHelper>();
            Assert.IsType<RegistryHelper>(first);
            Assert.Same(first, IoC.Resolve<IRegistryHelper>());
        }

        [Fact]
        public void NamedRegistrationResolvesOnlyUnderItsName()
        {
            IoC.RegisterType<IAssemblyHelper, AssemblyHelper>("UtilsModule", new ContainerControlledLifetimeManager());
            Assert.IsType<AssemblyHelper>(IoC.Resolve<IAssemblyHelper>("UtilsModule"));
            Assert.Null(IoC.ResolveOrDefault<IAssemblyHelper>());
            Assert.Null(IoC.ResolveOrDefault<IAssemblyHelper>("Other"));
        }

        [Fact]
        public void DefaultConstructorOptionChoosesTheConstructor()
        {
            IoC.RegisterType<IWidget, Widget>(new ContainerControlledLifetimeManager(), true);
            Assert.Equal("default", IoC.Resolve<IWidget>().Made);

            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IAssemblyHelper>(new AssemblyHelper());
            IoC.RegisterType<IWidget, Widget>(new ContainerControlledLifetimeManager(), false);
            Assert.Equal("injected", IoC.Resolve<IWidget>().Made);
        }

        [Fact]
        public void ResolveWithoutContainerThrows()
        {
            IoC.SetContainer(null);
            var e = Assert.Throws<DeliveryServicesAdminException>(() => IoC.Resolve<IRegistryHelper>());
            Assert.Equal("Inversion of Control not initialized.", e.Message);
        }
    }

    [Collection("AdminUtil statics")]
    public class AssemblyHelperTests
    {
        public AssemblyHelperTests() { Logger.SetLogger(new NullLogger()); }

        [Fact]
        public void FindsAttributedTypesOfTheRequestedInterface()
        {
            var path = typeof(Widget).Assembly.Location;
            var found = new AssemblyHelper().GetAttributedObjectsFromAssembly<TestPluginAttribute, IWidget>(path, null);
            Assert.IsType<Widget>(Assert.Single(found));
            Assert.Empty(new AssemblyHelper().GetAttributedObjectsFromAssembly<TestPluginAttribute, IWidget>(path, t => t != typeof(Widget)));
        }

        [Fact]
        public void MissingAssemblyThrowsAssemblyLoadException()
        {
            var e = Assert.Throws<AssemblyLoadException>(() =>
                new AssemblyHelper().GetAttributedObjectsFromAssembly<TestPluginAttribute, IWidget>("/nonexistent/Plugin.dll", null));
            Assert.Equal("Error loading assembly '/nonexistent/Plugin.dll'", e.Message);
        }
    }

    [Collection("AdminUtil statics")]
    public class UrlHelperTests
    {
        public UrlHelperTests() { Logger.SetLogger(new NullLogger()); }

        [Fact]
        public void JoinsFragmentsWithSingleSlashes()
        {
            Assert.Equal("http://host/Citrix/Store/", UrlHelper.JoinUrlFragments("http://host/", "/Citrix/", "Store/"));
            var e = Assert.Throws<ArgumentNullException>(() => UrlHelper.JoinUrlFragments("http://host", null));
            Assert.StartsWith("Each fragment must not be null.", e.Message);
        }

        [Fact]
        public void StripPathKeepsOnlyAnExplicitPort()
        {
            Assert.Equal("https://sta.example:8443", UrlHelper.StripPath("https://sta.example:8443/Scripts/ctxsta.dll"));
            Assert.Equal("https://sta.example", UrlHelper.StripPath("https://sta.example/Scripts/ctxsta.dll"));
            Assert.False(UrlHelper.IsValidUri("sta.example/Scripts"));
        }

        [Fact]
        public void LastSegmentFallsBackToDefault()
        {
            Assert.Equal("Store", UrlHelper.GetLastUrlSegmentOrDefault("http://host/Citrix/Store", "def"));
            Assert.Equal("def", UrlHelper.GetLastUrlSegmentOrDefault("http://host/", "def"));
            Assert.Equal("def", UrlHelper.GetLastUrlSegmentOrDefault("not a url", "def"));
        }
    }

    public class EnumCollectionTests
    {
        private enum Color { Red, Green, Blue }

        [Fact]
        public void ListsOnlyValuesWithText()
        {
            var colors = new EnumCollection<Color>(() => new Dictionary<Color, string> { { Color.Red, "Rot" }, { Color.Blue, "Blau" } });
            Assert.Equal(new[] { "Rot", "Blau" }, colors.Select(c => c.ToString()));
            Assert.Equal(Color.Blue, colors[Color.Blue].OriginalValue);
            Assert.Null(colors[Color.Green]);
        }

        [Fact]
        public void RejectsNonEnumTypes()
        {
            var e = Assert.Throws<ArgumentException>(() => new EnumCollection<int>(() => null));
            Assert.Equal("Only enum types are supported.", e.Message);
        }
    }

    public class SiteTests
    {
        private sealed class StoreSummary : SiteSummaryBase
        {
            public override string ServiceUrlName { get { return "Store"; } }
            public override string ServiceUrl { get { return Url; } }
        }

        private sealed class StoreService : ServiceSummary<StoreSummary>
        {
            public StoreService(StoreSummary summary) : base(summary) { }
        }

        private sealed class CreateStoreInfo : CreateSiteInfoBase
        {
            public CreateStoreInfo(string url, IISSite site) : base(url, site) { }
        }

        [Fact]
        public void PreferedBindingIsHttpsThenHttp()
        {
            var site = new IISSite();
            Assert.Null(site.GetPreferedBinding());
            var http = new IISBinding { Protocol = Protocol.HTTP, Port = 80 };
            var https = new IISBinding { Protocol = Protocol.HTTPS, Port = 443 };
            site.Bindings.Add(http);
            Assert.Same(http, site.GetPreferedBinding());
            site.Bindings.Add(https);
            Assert.Same(https, site.GetPreferedBinding());
        }

        [Fact]
        public void ServiceSummarySortsErrorsFirstAndShowsCertificateOnlyOverHttps()
        {
            var summary = new StoreSummary { IISCertificate = new Certificate(), IISSiteDetails = new IISSiteDetails { Id = 1, VirtualPath = "/Citrix/Store" } };
            summary.StatusMessages.Add(new StatusMessage { Text = "ok", StatusType = StatusType.Ok });
            summary.StatusMessages.Add(new StatusMessage { Text = "error", StatusType = StatusType.Error });
            summary.StatusMessages.Add(new StatusMessage { Text = "warning", StatusType = StatusType.Warning });

            var service = new StoreService(summary);
            Assert.Equal(new[] { "error", "warning", "ok" }, service.StatusMessages.Select(m => m.Text));
            Assert.Null(service.IISCertificate);
            summary.UseHttps = true;
            Assert.NotNull(service.IISCertificate);
            Assert.Throws<ArgumentNullException>(() => new StoreService(null));
        }

        [Fact]
        public void CreateSiteInfoReadsHttpsFromTheBaseUrl()
        {
            Assert.True(new CreateStoreInfo("https://sf.example/", new IISSite()).UseHttps);
            Assert.False(new CreateStoreInfo("http://sf.example/", new IISSite()).UseHttps);
            Assert.Throws<ArgumentOutOfRangeException>(() => new CreateStoreInfo("", new IISSite()));
            Assert.Throws<ArgumentNullException>(() => new CreateStoreInfo("http://sf.example/", null));
        }

        [Fact]
        public void SiteDetailsMatchOnIdAndVirtualPath()
        {
            var a = new IISSiteDetails { Id = 1, VirtualPath = "/Citrix/Store", FriendlyName = "A" };
            Assert.Equal(a, new IISSiteDetails { Id = 1, VirtualPath = "/Citrix/Store", FriendlyName = "B" });
            Assert.NotEqual(a, new IISSiteDetails { Id = 2, VirtualPath = "/Citrix/Store" });
        }
    }

    [Collection("AdminUtil statics")]
    public class CertificateTests : IDisposable
    {
        // Self-signed, CN=storefront.example, DER in base64.
        private const string CertificateDer = "MIIBkDCCATWgAwIBAgIUedvmwGM3Qc8aYV3QJQ5kdISU5GQwCgYIKoZIzj0EAwIwHTEbMBkGA1UEAwwSc3RvcmVmcm9udC5leGFtcGxlMB4XDTI2MTIxMzIyMTI0OVoXDTM2MTIxMDIyMTI0OVowHTEbMBkGA1UEAwwSc3RvcmVmcm9udC5leGFtcGxlMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEXNfvK2js5sA6+euq9Z8qbkUweLGvXWoHZgSqylSfI2v5pLg5pofBWrkfuY5AHr3fFLooSRi833WjWG58pv0eI6NTMFEwHQYDVR0OBBYEFKnNbKajA3NU3bhs+lxY7DSHxfluMB8GA1UdIwQYMBaAFKnNbKajA3NU3bhs+lxY7DSHxfluMA8GA1UdEwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDSQAwRgIhAJzn1OeY8dcjVRqSq6DTrA2q0qtSrRZk3GrgPrXrnQeBAiEA7xu7GpaKlW8JG/TjYIs+jug/rmwvU1X949W4lBPIA2s=";

        public void Dispose() { SystemTime.Reset(); }

        [Fact]
        public void CertificateReportsItsNameAndExpiry()
        {
            var cert = new Certificate(new X509Certificate2(Convert.FromBase64String(CertificateDer)));
            Assert.Equal("storefront.example", cert.IssuedTo);
            Assert.Equal("storefront.example", cert.FriendlyName);

            var notAfter = cert.ExpiryDate.ToUniversalTime();
            var status = new CertificateStatus(cert);
            SystemTime.NowFunc = () => notAfter.AddDays(-40);
            Assert.False(status.IsCertificateAboutToExpire || status.IsCertificateExpired);
            SystemTime.NowFunc = () => notAfter.AddDays(-10);
            Assert.True(status.IsCertificateAboutToExpire);
            SystemTime.NowFunc = () => notAfter.AddDays(3);
            Assert.True(status.IsCertificateExpired);
        }

        [Fact]
        public void FailedImportIsLoggedAndRethrown()
        {
            var logger = new RecordingLogger();
            Logger.SetLogger(logger);
            Assert.ThrowsAny<Exception>(() => CertificateHelpers.GetCertificateFromRawData(new byte[] { 1, 2, 3 }));
            Assert.Single(logger.Logged);
            Assert.Throws<ArgumentOutOfRangeException>(() => new Certificate().Import(new byte[0]));
        }
    }
}
