namespace Framework.Tests.WebIIS8Impl
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Web.IIS8.Impl;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Exceptions;
    using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
    using Xunit;

    /// <summary>
    /// IIS's configuration under a temporary %windir%: one running web site and a stopped one.
    /// </summary>
    public sealed class IisHost : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "iis8-" + Guid.NewGuid().ToString("N"));
        private readonly string oldWindir = Environment.GetEnvironmentVariable("windir");

        public IisHost()
        {
            Directory.CreateDirectory(WwwRoot);
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            new XElement("configuration",
                new XElement("system.applicationHost",
                    new XElement("applicationPools", new XElement("add", new XAttribute("name", "DefaultAppPool"))),
                    new XElement("sites",
                        new XElement("site", new XAttribute("name", "Default Web Site"), new XAttribute("id", 1),
                            new XElement("application", new XAttribute("path", "/"), new XAttribute("applicationPool", "DefaultAppPool"),
                                new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", WwwRoot))),
                            new XElement("bindings", new XElement("binding", new XAttribute("protocol", "http"), new XAttribute("bindingInformation", "*:80:store.example")))),
                        new XElement("site", new XAttribute("name", "Stopped"), new XAttribute("id", 2), new XAttribute("serverAutoStart", false),
                            new XElement("bindings", new XElement("binding", new XAttribute("protocol", "http"), new XAttribute("bindingInformation", "*:81:"))))))).Save(ConfigPath);
            Environment.SetEnvironmentVariable("windir", Root);
        }

        public string WwwRoot => Path.Combine(Root, "wwwroot");

        public string ConfigPath => Path.Combine(Root, "system32", "inetsrv", "config", "applicationHost.config");

        public XElement Config => XDocument.Load(ConfigPath).Root;

        public XElement Location(string path) => Config.Elements("location").SingleOrDefault(l => (string)l.Attribute("path") == path);

        public static string Enabled(XElement location, string auth) =>
            (string)location.Element("system.webServer").Element("security").Element("authentication").Element(auth).Attribute("enabled");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("windir", oldWindir);
            Process.Start("rm", "-rf " + Root).WaitForExit();
        }
    }

    public class WebIIS8ImplTests
    {
        [Fact]
        public void FactoryCreatesWebManager8FromThePlatformRegistryWithTheRunningSites()
        {
            using (new IisHost())
            {
                StoreFrontRegistry.SetPlatformProperty("IISManagerType", typeof(WebManager8).FullName);
                StoreFrontRegistry.SetPlatformProperty("IISAssemblyPath", typeof(WebManager8).Assembly.Location);
                try
                {
                    IisManagerFactory.ResetDefaultImplementation();
                    var manager = IisManagerFactory.Create();

                    Assert.IsType<WebManager8>(manager);
                    var site = Assert.Single(manager.Sites);
                    Assert.Equal("Default Web Site", site.Name);
                    Assert.Equal("http://store.example", site.Bindings.Single().BaseUrl);
                    Assert.Equal("DefaultAppPool", site.Applications.Single().AppPool);
                    Assert.Equal(IdentityType.ApplicationPoolIdentity, manager.FindAppPool("defaultapppool").IdentityType);
                }
                finally
                {
                    using (var key = StoreFrontRegistry.GetPlatformKey(true))
                    {
                        key.DeleteValue("IISManagerType");
                        key.DeleteValue("IISAssemblyPath");
                    }
                    IisManagerFactory.ResetDefaultImplementation();
                }
            }
        }

        [Fact]
        public void CreateApplicationWritesItWithAnonymousFoldersAndDestroyRemovesAllOfIt()
        {
            using (var iis = new IisHost())
            {
                var manager = new WebManager8();
                manager.Reload();
                Assert.True(manager.CheckIfVirtualPathIsFree(1, "/Citrix/Store"));

                var app = manager.CreateApplication(manager.FindSite(1), "/Citrix/Store", null);

                Assert.Equal("DefaultAppPool", app.AppPool);
                Assert.True(Directory.Exists(Path.Combine(iis.WwwRoot, "Citrix", "Store")));
                var element = iis.Config.Descendants("application").Single(a => (string)a.Attribute("path") == "/Citrix/Store");
                Assert.Equal("true", (string)element.Attribute("preloadEnabled"));
                Assert.Equal("true", IisHost.Enabled(iis.Location("Default Web Site/Citrix"), "anonymousAuthentication"));
                Assert.False(manager.CheckIfVirtualPathIsFree(1, "/Citrix/Store"));
                Assert.Throws<InvalidOperationException>(() => manager.CreateApplication(manager.FindSite(1), "/Citrix/Store", null));

                app.SetFolderAuthFlags("/Auth", AuthFlags.AuthBasic | AuthFlags.AuthCertificate, new System.Collections.Generic.Dictionary<AuthFlags, System.Collections.Generic.Dictionary<string, string>>
                {
                    { AuthFlags.AuthBasic, new System.Collections.Generic.Dictionary<string, string> { { "realm", "store" } } }
                });
                var auth = iis.Location("Default Web Site/Citrix/Store/Auth");
                Assert.Equal("true", IisHost.Enabled(auth, "basicAuthentication"));
                Assert.Equal("true", IisHost.Enabled(auth, "anonymousAuthentication"));
                Assert.Equal("false", IisHost.Enabled(auth, "iisClientCertificateMappingAuthentication"));
                Assert.Equal("store", (string)auth.Descendants("basicAuthentication").Single().Attribute("realm"));
                Assert.Equal("Ssl, SslNegotiateCert, SslRequireCert", (string)auth.Descendants("access").Single().Attribute("sslFlags"));

                manager.DestroyApplication(app);

                Assert.DoesNotContain(iis.Config.Descendants("application"), a => (string)a.Attribute("path") == "/Citrix/Store");
                Assert.Empty(iis.Config.Elements("location"));
                Assert.False(Directory.Exists(Path.Combine(iis.WwwRoot, "Citrix")));
            }
        }

        [Fact]
        public void CreateAppPoolAddsAnAlwaysRunningPoolOnceAndChecksThePoolIdentity()
        {
            using (var iis = new IisHost())
            {
                var manager = new WebManager8();

                var pool = manager.CreateAppPool("Store", @"IIS APPPOOL\Store", null);

                Assert.Equal(@"IIS APPPOOL\Store", pool.Account.Value);
                var element = iis.Config.Descendants("add").Single(a => (string)a.Attribute("name") == "Store");
                Assert.Equal("AlwaysRunning", (string)element.Attribute("startMode"));
                Assert.Equal("ApplicationPoolIdentity", (string)element.Element("processModel").Attribute("identityType"));
                Assert.Equal("00:00:00", (string)element.Element("processModel").Attribute("idleTimeout"));
                Assert.Throws<AppPoolAlreadyExistsException>(() => manager.CreateAppPool("Store", @"IIS APPPOOL\Store", null));
                Assert.Throws<ArgumentOutOfRangeException>(() => manager.CreateAppPool("Other", @"IIS APPPOOL\Store", null));

                manager.SetApplicationPoolRestartProperties(pool, TimeSpan.Zero, new[] { TimeSpan.FromHours(3) });
                var restart = iis.Config.Descendants("add").Single(a => (string)a.Attribute("name") == "Store").Descendants("periodicRestart").Single();
                Assert.Equal("00:00:00", (string)restart.Attribute("time"));
                Assert.Equal("03:00:00", (string)restart.Element("schedule").Element("add").Attribute("value"));
            }
        }

        [Fact]
        public void VirtualDirectoriesAreAddedAndRemovedAndBlockApplicationRemoval()
        {
            using (var iis = new IisHost())
            {
                var manager = new WebManager8();
                manager.Reload();
                var app = manager.CreateApplication(manager.FindSite(1), "/Store", null);
                var folder = Path.Combine(iis.Root, "icons");

                var directory = manager.CreateVirtualDirectory(app, "/icons", folder);

                Assert.Equal("/Store/icons", directory.AbsoluteVirtualPath);
                Assert.Equal(folder, (string)iis.Config.Descendants("virtualDirectory").Single(v => (string)v.Attribute("path") == "/icons").Attribute("physicalPath"));
                Assert.Throws<ArgumentOutOfRangeException>(() => manager.DestroyApplication(app));

                manager.DestroyVirtualDirectory(app, "/icons");
                Assert.DoesNotContain(iis.Config.Descendants("virtualDirectory"), v => (string)v.Attribute("path") == "/icons");
                manager.DestroyApplication(app);
            }
        }

        [Fact]
        public void SiteRedirectIsWrittenToTheSiteWebConfigAndClearedByAnEmptyDestination()
        {
            using (var iis = new IisHost())
            {
                var manager = new WebManager8();
                manager.Reload();

                manager.SetSiteRedirect(1, "http://store.example/Citrix/StoreWeb");

                Assert.Equal("http://store.example/Citrix/StoreWeb", manager.GetSiteRedirect(1));
                var redirect = XDocument.Load(Path.Combine(iis.WwwRoot, "web.config")).Descendants("httpRedirect").Single();
                Assert.Equal("true", (string)redirect.Attribute("childOnly"));

                manager.SetSiteRedirect(1, "");
                Assert.Null(manager.GetSiteRedirect(1));
                Assert.Throws<ArgumentOutOfRangeException>(() => manager.SetSiteRedirect(2, "http://x/"));
            }
        }
    }
}
