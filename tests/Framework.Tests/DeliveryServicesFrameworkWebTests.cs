using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Feature.Web;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.Framework.Web.Helpers;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Framework.Tests.DeliveryServicesFramework;
using Xunit;

namespace Framework.Tests.DeliveryServicesFrameworkWeb
{
    /// <summary>
    /// Test double of the IIS implementation that IisManagerFactory loads: one site whose state
    /// outlives the manager instances the factory creates.
    /// </summary>
    public class MemoryIisManager : IISManagerBase
    {
        public static readonly WebSiteBase Site = new WebSiteBase { Id = 1, Name = "Default Web Site" };
        public static readonly List<IAppPool> Pools = new List<IAppPool>();
        public static readonly List<string> AuthCalls = new List<string>();
        public static string Root;

        public static void Reset(string root)
        {
            Root = root;
            Site.Applications = new List<IWebApplication>();
            Site.Bindings = new List<IWebSiteBinding> { new WebSiteBindingBase { Protocol = "http", BaseUrl = "http://store.example/" } };
            Pools.Clear();
            AuthCalls.Clear();
            IisManagerFactory.AssemblyPath = null;
            IisManagerFactory.IisManagerType = typeof(MemoryIisManager).AssemblyQualifiedName;
        }

        public override void Reload()
        {
            WebSites.Clear();
            WebSites.Add(Site);
            AppPools.Clear();
            AppPools.AddRange(Pools);
        }

        public override string GetDefaultFilePath(IWebSite site, string virtualPath) => Path.Combine(Root, virtualPath.Trim('/'));
        public override IWebApplication CreateApplication(IWebSite site, string virtualPath, string folderPath)
        {
            Directory.CreateDirectory(folderPath);
            var app = new MemoryApplication { WebSite = site, VirtualPath = virtualPath, Folder = folderPath };
            site.Applications.Add(app);
            return app;
        }
        public override void DestroyApplication(IWebApplication application) => application.WebSite.Applications.Remove(application);
        public override IAppPool CreateAppPool(string appPoolName, string ntAccountName, string password)
        {
            var pool = new AppPoolBase { Name = appPoolName, Account = new NTAccount(ntAccountName), IdentityType = IdentityType.NetworkService, ManagedRuntimeVersion = "v4.0" };
            Pools.Add(pool);
            AppPools.Add(pool);
            return pool;
        }
        public override void SetApplicationPool(IWebApplication application, IAppPool pool) => ((MemoryApplication)application).AppPool = pool.Name;
        public override void SetApplicationPoolRestartProperties(IAppPool pool, TimeSpan periodicRestartTime, TimeSpan[] periodicRestartSchedule) { }
        public override void StartApplicationPool(string pool) { }
        public override void StopApplicationPool(string pool) { }
        public override IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath, string diskPath) => throw new NotSupportedException();
        public override void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath) => throw new NotSupportedException();
        public override bool CheckIfVirtualPathIsFree(long siteId, string virtualPath) => FindApplication(siteId, virtualPath) == null;
        public override bool GetAspNetEnabled() => true;
        public override void RemoveLocationPaths(IWebSite webSite, IList<string> paths) { }
        public override void RemoveLocationPathsForVirtualPath(IWebSite webSite, string virtualPath) { }
        public override void RemovePhysicalFoldersForApplication(IWebSite webSite, string applicationFolder, string applicationVirtualPath) { }
        public override string GetSiteRedirect(long siteId) => null;
        public override void SetSiteRedirect(long siteId, string destination) { }

        private class MemoryApplication : WebApplicationBase
        {
            public override void SetFolderAuthFlags(string path, AuthFlags flags, Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata = null)
                => AuthCalls.Add(path + "=" + flags);
            public override void SetFileAuthFlags(string path, AuthFlags flags) => AuthCalls.Add(path + "=" + flags);
            public override void SetVirtualFolderAuthFlags(string path, AuthFlags flags) { }
            public override void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments) { }
        }
    }

    [Collection("DeliveryServicesFramework")]
    public class WebFeatureInstanceTests
    {
        private const string WebConfig =
            "<configuration><obrotro.deliveryservices><windowsEventLogger sourceName=\"_\" /></obrotro.deliveryservices>" +
            "<system.web><httpRuntime /></system.web><system.webServer />" +
            "<system.diagnostics><sharedListeners><add name=\"obrotroTraceListener\" /></sharedListeners></system.diagnostics></configuration>";

        private static FeatureClass AddClass(FrameworkFixture fixture, string name, Guid type, Type instanceType, FolderDTO template)
        {
            var featureClass = FrameworkFixture.NewClass(name);
            featureClass.Type = type;
            featureClass.InstanceFactoryType = instanceType.AssemblyQualifiedName;
            featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, name);
            featureClass.TemplateFiles = template;
            Directory.CreateDirectory(Path.Combine(featureClass.DirectoryPath, template.Name));
            foreach (FileDTO file in template.Files)
            {
                File.WriteAllText(Path.Combine(featureClass.DirectoryPath, template.Name, file.Name), WebConfig);
            }

            fixture.Controller.AddClass(featureClass);
            return featureClass;
        }

        private static FolderDTO Template(string file, long authFlags)
        {
            return new FolderDTO { Name = "Template", AuthFlags = authFlags, Files = new[] { new FileDTO { Name = file, AuthFlags = -1 } }, Folders = new FolderDTO[0] };
        }

        private static InstanceProperties Data(Dictionary<string, string> data)
        {
            return new InstanceProperties(data, new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", Guid.NewGuid().ToString() }, { "Tenant", Guid.NewGuid().ToString() } }));
        }

        [Fact]
        public void WebApplicationIsSetUpInIisAndItsFeaturesAreCopiedIntoIt()
        {
            using (var fixture = new FrameworkFixture())
            {
                MemoryIisManager.Reset(fixture.InstallDir);
                // Mono's file-based event log, with the suite's log in place; the default pool exists, since
                // granting a new pool's account access to the tracing folder needs Windows ACLs.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "log"));
                EventLog.CreateEventSource("Seed", "Obrotro Delivery Services");
                new MemoryIisManager().CreateAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME, "NT AUTHORITY\\NETWORK SERVICE", null);
                var webClass = AddClass(fixture, "WebApplication", WebApplicationConstants.WebApplicationClassID, typeof(WebApplicationInstance), Template("web.config", -1));
                var featureClass = AddClass(fixture, "Feature", Guid.NewGuid(), typeof(WebFeatureInstance), Template("feature.aspx", (long)AuthFlags.AuthAnonymous));

                var webApp = (WebApplicationInstance)fixture.Controller.CreateInstance(webClass, null,
                    Data(new Dictionary<string, string> { { "SiteID", "1" }, { "VirtualPath", "/Citrix/Store" } }));

                string folder = Path.Combine(fixture.InstallDir, "Citrix", "Store");
                Assert.Equal(Path.Combine(folder, "web.config"), webApp.ConfigLocation);
                Assert.Equal(AppPoolConstants.DEFAULT_APP_POOL_NAME, IisManagerFactory.Create().FindApplication(1, "/Citrix/Store").AppPool);
                Assert.Same(webApp, fixture.Controller.FindWebAppInstance("1", "/citrix/store"));

                IFeatureInstance feature = fixture.Controller.CreateInstance(featureClass, webApp, Data(new Dictionary<string, string>()));
                Assert.True(File.Exists(Path.Combine(folder, "feature.aspx")));
                Assert.Contains("/=AuthAnonymous", MemoryIisManager.AuthCalls);

                fixture.Controller.DeleteInstance(feature.Id, false);
                Assert.False(File.Exists(Path.Combine(folder, "feature.aspx")));
                Assert.True(File.Exists(webApp.ConfigLocation));

                fixture.Controller.DeleteInstance(webApp.Id, false);
                Assert.Null(IisManagerFactory.Create().FindApplication(1, "/Citrix/Store"));
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        [Fact]
        public void HostbaseUrlIsSuggestedFromTheSiteBindings()
        {
            using (var fixture = new FrameworkFixture())
            {
                MemoryIisManager.Reset(fixture.InstallDir);
                Assert.Equal(new Uri("http://store.example/"), HostbaseUtilities.GetSuggestedHostbaseUri(IisManagerFactory.Create()));
                Assert.Throws<WebSiteNotFoundException>(() => HostbaseUtilities.GetSuggestedHostbaseUri(IisManagerFactory.Create(), 2));
            }
        }

        [Fact]
        public void DeploymentRefusesAMissingPoolAndInvalidAuthFlags()
        {
            using (var fixture = new FrameworkFixture())
            {
                MemoryIisManager.Reset(fixture.InstallDir);
                var webClass = AddClass(fixture, "WebApplication", WebApplicationConstants.WebApplicationClassID, typeof(WebApplicationInstance), Template("web.config", -1));
                var deployer = new WebApplicationDeployer(webClass, IisManagerFactory.Create(), 1, "/Citrix/Store", fixture.InstallDir, "Missing", null, null, null);

                Assert.Equal("Missing", Assert.Throws<Obrotro.DeliveryServices.Framework.Deployment.Exceptions.AppPoolNotFoundException>(() => deployer.GetDefaultDeploymentSteps()).AppPoolName);
                Assert.Equal(-1, Assert.Throws<InvalidAuthFlagsException>(() => SetIISAuthFlagsStep.SafeConvertAuthFlags(-1)).AuthFlags);
            }
        }
    }
}
