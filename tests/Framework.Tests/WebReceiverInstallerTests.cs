using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Framework.Tests.DeliveryServicesFrameworkWeb;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Features.WebReceiver.Installer;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Xunit;

namespace Framework.Tests.WebReceiverInstaller
{
    /// <summary>The IIS double with the virtual directories and the site redirect the receiver's steps use.</summary>
    public class ReceiverIisManager : MemoryIisManager
    {
        public static readonly List<string> VirtualDirectories = new List<string>();
        public static string Redirect;

        public override IVirtualDirectory CreateVirtualDirectory(IWebApplication webApp, string virtualPath, string diskPath) { VirtualDirectories.Add(virtualPath); return null; }
        public override void DestroyVirtualDirectory(IWebApplication webApp, string virtualPath) => VirtualDirectories.Remove(virtualPath);
        public override string GetSiteRedirect(long siteId) => Redirect;
        public override void SetSiteRedirect(long siteId, string destination) => Redirect = destination;
    }

    /// <summary>The web receiver's feature instance (173), as the framework creates, upgrades and removes it.</summary>
    [Collection("DeliveryServicesFramework")]
    public class WebReceiverInstallerTests
    {
        const string WebConfig = "<configuration><obrotro.deliveryservices><cryptography><hmac><add name='appShortcuts' key='old' /><add name='rfWebGeneric' key='old' />" +
            "</hmac></cryptography><webReceiver><clientSettings><pluginAssistant><win32 path='clients/Windows/Receiver.exe' /><macOS path='clients/Mac/Receiver.dmg' />" +
            "</pluginAssistant></clientSettings></webReceiver></obrotro.deliveryservices></configuration>";

        static FeatureClass AddClass(FrameworkFixture fixture)
        {
            MemoryIisManager.Reset(fixture.InstallDir);
            IisManagerFactory.IisManagerType = typeof(ReceiverIisManager).AssemblyQualifiedName;
            ReceiverIisManager.VirtualDirectories.Clear();
            var featureClass = FrameworkFixture.NewClass("WebReceiver");
            featureClass.InstanceFactoryType = typeof(WebReceiverInstance).AssemblyQualifiedName;
            featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, "WebReceiver");
            featureClass.TemplateFiles = new FolderDTO { Name = "Template", AuthFlags = -1, Files = new[] { new FileDTO { Name = "web.config", AuthFlags = -1 } }, Folders = new FolderDTO[0] };
            Directory.CreateDirectory(Path.Combine(featureClass.DirectoryPath, "Template"));
            File.WriteAllText(Path.Combine(featureClass.DirectoryPath, "Template", "web.config"), WebConfig);
            fixture.Controller.AddClass(featureClass);
            return featureClass;
        }

        static InstanceProperties Data(string folder = null) => new InstanceProperties(
            new Dictionary<string, string> { { "SiteID", "1" }, { "VirtualPath", "/Obrotro/StoreWeb" }, { "DeployFolder", folder }, { "ConfigLocation", folder == null ? null : Path.Combine(folder, "web.config") } },
            new ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", "StoreWeb" }, { "Tenant", Guid.NewGuid().ToString() } }));

        static string Attribute(string file, string xpath) => new XmlDocument { InnerXml = File.ReadAllText(file) }.SelectSingleNode(xpath).Value;

        [Fact]
        public void DeployThroughTheFrameworkSetsUpTheAppUntilWindowsLocalGroupsAndRollsBack()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = AddClass(fixture);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "log"));
                new MemoryIisManager().CreateAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME, "NT AUTHORITY\\NETWORK SERVICE", null);

                // The steps before the local group (application, pool, template) run; the group needs Windows' netapi32.
                Assert.Throws<DllNotFoundException>(() => fixture.Controller.CreateInstance(featureClass, null, Data()));
                Assert.Null(IisManagerFactory.Create().FindApplication(1, "/Obrotro/StoreWeb"));
                Assert.False(File.Exists(Path.Combine(fixture.InstallDir, "Obrotro", "StoreWeb", "web.config")));
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        [Fact]
        public void RetractRemovesTheAppItsDataAndClientsFolderAndClearsOnlyItsOwnRedirect()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = AddClass(fixture);
                string folder = Path.Combine(fixture.InstallDir, "Obrotro", "StoreWeb");
                var iis = IisManagerFactory.Create();
                iis.SetApplicationPool(iis.CreateApplication(iis.FindSite(1), "/Obrotro/StoreWeb", folder), iis.CreateAppPool("StorePool", "NT AUTHORITY\\NETWORK SERVICE", null));
                Directory.CreateDirectory(Path.Combine(folder, "App_Data", "TraceLogFiles"));
                File.WriteAllText(Path.Combine(folder, "web.config"), WebConfig);
                ReceiverIisManager.VirtualDirectories.Add("/clients");
                var instance = new WebReceiverInstance(Guid.NewGuid(), featureClass.Type, Guid.Empty, Data(folder), true, new List<FeatureDependency>()) { FrameworkController = fixture.Controller };

                ReceiverIisManager.Redirect = "http://store.example/Obrotro/Other";
                new ClearSiteRedirect(1, "/Obrotro/StoreWeb", iis).Execute(null);
                Assert.Equal("http://store.example/Obrotro/Other", ReceiverIisManager.Redirect);

                ReceiverIisManager.Redirect = "http://store.example/obrotro/storeweb";
                // Its steps run; restarting the pool afterwards asks Windows' service manager, which Mono lacks.
                Assert.Throws<NotImplementedException>(() => instance.Retract(false));
                Assert.Equal(string.Empty, ReceiverIisManager.Redirect);
                Assert.False(instance.IsDeployed);
                Assert.Null(IisManagerFactory.Create().FindApplication(1, "/Obrotro/StoreWeb"));
                Assert.Empty(ReceiverIisManager.VirtualDirectories);
                Assert.False(Directory.Exists(Path.Combine(folder, "App_Data")));
                Assert.False(File.Exists(Path.Combine(folder, "web.config")));
            }
        }

        [Fact]
        public void UpgradeRegeneratesTheKeysThatOlderVersionsShippedStatically()
        {
            using (var fixture = new FrameworkFixture())
            {
                string file = Path.Combine(fixture.InstallDir, "web.config");
                var instance = new WebReceiverInstance(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, Data(fixture.InstallDir), true, new List<FeatureDependency>());
                const string appShortcuts = "//add[@name='appShortcuts']/@key", generic = "//add[@name='rfWebGeneric']/@key";

                File.WriteAllText(file, WebConfig);
                instance.PostDeployUpdate(new Version("2.0.0.0"), new Version("3.0.0.0"), null);
                Assert.Equal("old", Attribute(file, appShortcuts));
                Assert.NotEqual("old", Attribute(file, generic));

                File.WriteAllText(file, WebConfig);
                instance.PostDeployUpdate(new Version("1.0.0.0"), new Version("3.0.0.0"), null);
                Assert.NotEqual("old", Attribute(file, appShortcuts));
                Assert.NotEqual(Attribute(file, appShortcuts), Attribute(file, generic));
            }
        }

        [Fact]
        public void ClientPathsAreTakenFromTheFrameworkPropertiesWhenSet()
        {
            using (var fixture = new FrameworkFixture())
            {
                string file = Path.Combine(fixture.InstallDir, "web.config");
                File.WriteAllText(file, WebConfig);
                var step = new SetClientNamesStep(fixture.InstallDir);
                step.Execute(null);
                Assert.Equal("clients/Mac/Receiver.dmg", Attribute(file, SetClientNamesStep.MAC_CLIENT_XPATH + "/@path"));

                fixture.Controller.SetFrameworkProperty(SetClientNamesStep.DS_WINDOWS_CLIENT_PROPERTY_KEY, "Windows\\ReceiverWeb.exe");
                step.Execute(null);
                Assert.Equal("clients/Windows/ReceiverWeb.exe", Attribute(file, SetClientNamesStep.WINDOWS_CLIENT_XPATH + "/@path"));
                Assert.Equal("clients/Mac/Receiver.dmg", Attribute(file, SetClientNamesStep.MAC_CLIENT_XPATH + "/@path"));
            }
        }
    }
}
