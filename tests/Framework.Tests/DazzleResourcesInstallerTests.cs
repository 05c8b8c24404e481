using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Framework.Tests.DeliveryServicesFrameworkWeb;
using Obrotro.DeliveryServices.DazzleResources.Installer;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Xunit;

namespace Framework.Tests.DazzleResourcesInstaller
{
    /// <summary>The dazzle resources feature (041) in a store's web application: deploy, retract, upgrade restore, snap-in.</summary>
    [Collection("DeliveryServicesFramework")]
    public class DazzleResourcesInstallerTests
    {
        private const string WebConfig =
            "<configuration><obrotro.deliveryservices><windowsEventLogger sourceName=\"_\" /><resourcesService id=\"\" />" +
            "<cryptography><hmac><add name=\"logoffTicket\" key=\"\" /></hmac></cryptography></obrotro.deliveryservices>" +
            "<system.web><httpRuntime /></system.web><system.webServer />" +
            "<system.diagnostics><sharedListeners><add name=\"obrotroTraceListener\" /></sharedListeners></system.diagnostics></configuration>";

        // Deploying needs Windows' local groups, so the deploy test takes the steps the feature adds.
        private sealed class Probe : DazzleResourcesFeatureInstance
        {
            public Probe(Guid classType, Guid parent) : base(Guid.NewGuid(), classType, parent, new InstanceProperties(), false, null) { }
            public List<DeploymentStep> DeploymentSteps(WebFeatureDeployer deployer) { AddDeploymentSteps(deployer); return deployer.Steps; }
        }

        private static FeatureClass AddClass(FrameworkFixture fixture, string name, Guid type, Type instanceType, string file)
        {
            var featureClass = FrameworkFixture.NewClass(name);
            featureClass.Type = type;
            featureClass.InstanceFactoryType = instanceType.AssemblyQualifiedName;
            featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, name);
            featureClass.TemplateFiles = new FolderDTO { Name = "Template", AuthFlags = -1, Files = new[] { new FileDTO { Name = file, AuthFlags = -1 } }, Folders = new FolderDTO[0] };
            Directory.CreateDirectory(Path.Combine(featureClass.DirectoryPath, "Template"));
            File.WriteAllText(Path.Combine(featureClass.DirectoryPath, "Template", file), WebConfig);
            fixture.Controller.AddClass(featureClass);
            return featureClass;
        }

        // A store web application at /Citrix/Store in IIS's default pool, and the dazzle resources class.
        private static (WebApplicationInstance webApp, FeatureClass dazzle) Store(FrameworkFixture fixture)
        {
            MemoryIisManager.Reset(fixture.InstallDir);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "log"));
            EventLog.CreateEventSource("Seed", "Obrotro Delivery Services");
            new MemoryIisManager().CreateAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME, "NT AUTHORITY\\NETWORK SERVICE", null);
            var webClass = AddClass(fixture, "WebApplication", WebApplicationConstants.WebApplicationClassID, typeof(WebApplicationInstance), "web.config");
            var data = new InstanceProperties(new Dictionary<string, string> { { "SiteID", "1" }, { "VirtualPath", "/Citrix/Store" } },
                new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", "Store" }, { "Tenant", Guid.NewGuid().ToString() } }));
            var webApp = (WebApplicationInstance)fixture.Controller.CreateInstance(webClass, null, data);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            return (webApp, AddClass(fixture, "DazzleResources", DazzleResourcesConstants.DAZZLE_RESOURCES_CLASS_ID, typeof(DazzleResourcesFeatureInstance), "resources.aspx"));
        }

        [Fact]
        public void DeployAddsTheAppPoolToTheReadGroupAndGivesTheStoreItsOwnServiceIdAndLogoffKey()
        {
            using (var fixture = new FrameworkFixture())
            {
                var (webApp, dazzle) = Store(fixture);
                var instance = new Probe(dazzle.Type, webApp.Id) { FrameworkController = fixture.Controller };

                var steps = instance.DeploymentSteps(new WebFeatureDeployer(dazzle, 1, "/Citrix/Store", webApp.Path, Guid.Empty));

                Assert.Equal(new[] { typeof(SetConfigurationAttributeToGuidStep), typeof(CreateLocalGroupStep), typeof(AddBuiltinUsertoLocalGroupStep), typeof(SetConfigurationAttributeToSecureRandomValueStep) },
                    steps.Skip(2).Select(s => s.GetType()));
                foreach (var step in steps.Where(s => !(s is CreateLocalGroupStep || s is AddBuiltinUsertoLocalGroupStep)))
                {
                    step.Execute(new Dictionary<string, object>());
                }

                var config = new XmlDocument();
                config.Load(webApp.ConfigLocation);
                Guid.Parse(config.SelectSingleNode("//resourcesService/@id").Value);
                Assert.Equal(64, Convert.FromBase64String(config.SelectSingleNode("//hmac/add[@name='logoffTicket']/@key").Value).Length);
                Assert.True(File.Exists(Path.Combine(webApp.Path, "resources.aspx")));
            }
        }

        // Without SQL Server here the step falls back to removing the folder; the database is only
        // touched when all four values were recorded.
        [Fact]
        public void RetractDeletesTheRecordedDatabaseFolderOnlyWhenAllDatabaseDataIsRecorded()
        {
            using (var fixture = new FrameworkFixture())
            {
                var (webApp, dazzle) = Store(fixture);
                var folder = Path.Combine(fixture.InstallDir, "database");
                var data = new Dictionary<string, string>
                {
                    { "DatabaseName", "subscriptions_1_Citrix_Store" }, { "ServerName", "127.0.0.1,1" }, { "FolderName", folder },
                    { "ConnectionString", "Data Source=127.0.0.1,1;Initial Catalog=subscriptions_1_Citrix_Store;Integrated Security=True;Connect Timeout=2" }
                };
                DazzleResourcesFeatureInstance Instance(Dictionary<string, string> values) =>
                    new DazzleResourcesFeatureInstance(Guid.NewGuid(), dazzle.Type, webApp.Id, new InstanceProperties(values,
                        new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Tenant", Guid.Empty.ToString() } })), true, null) { FrameworkController = fixture.Controller };
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "Subscription.mdf"), "");

                var partial = Instance(data.Where(p => p.Key != "ConnectionString").ToDictionary(p => p.Key, p => p.Value));
                partial.Retract(false);
                Assert.False(partial.IsDeployed);
                Assert.True(Directory.Exists(folder));

                var recorded = Instance(data);
                recorded.Retract(false);
                Assert.False(recorded.IsDeployed);
                Assert.False(Directory.Exists(folder));
            }
        }

        [Fact]
        public void UpgradeRestoreKeepsTheOldConnectionOfTheRootApplicationAndMarksTheStoreForUpdate()
        {
            using (var fixture = new FrameworkFixture())
            {
                var (webApp, dazzle) = Store(fixture);
                var instance = new DazzleResourcesFeatureInstance(Guid.NewGuid(), dazzle.Type, webApp.Id, new InstanceProperties(), true, null) { FrameworkController = fixture.Controller };
                var config = new XmlDocument();
                config.LoadXml("<configuration><connectionStrings><add name='DazzleResources.DataSource' connectionString='Data Source=db;Initial Catalog=s' providerName='System.Data.SqlClient' /></connectionStrings></configuration>");
                var saves = fixture.Controller.Saves;

                instance.PostDeployUpdateConfigurationRestore(new Version(2, 6), new Version(3, 0),
                    new Dictionary<string, object> { { "Configuration", new Dictionary<Guid, XmlDocument> { { webApp.Id, config } } } });

                Assert.Equal("Data Source=db;Initial Catalog=s", instance.Data["ConnectionString"]);
                Assert.Equal("System.Data.SqlClient", instance.Data["ProviderName"]);
                Assert.Equal("true", instance.Data["NeedsUpdate"]);
                Assert.Equal(saves + 1, fixture.Controller.Saves);
            }
        }

        // The snap-in's resource strings, as PowerShell resolves them, in pwsh on the built module.
        [Fact]
        public void SnapInLoadsInPwshWithItsDescriptionAndVendorResources()
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.DeliveryServices.DazzleResources.Installer.dll") + "'; " +
                "$s = [Obrotro.DeliveryServices.DazzleResources.Installer.DazzleResourcesSnapIn]::new(); $s.Name; " +
                "foreach ($r in $s.DescriptionResource, $s.VendorResource) { $t, $k = $r.Split(','); ([type]$t)::ResourceManager.GetString($k) }\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.Equal("", error.Result);
                var lines = output.Trim().Replace("\r", "").Split('\n');
                Assert.Equal("Obrotro.DeliveryServices.DazzleResources.Install", lines[0]);
                Assert.Equal("Subscription Store Service for Obrotro Cloud.", lines[1]);
                Assert.Equal(3, lines.Length);
                Assert.False(string.IsNullOrWhiteSpace(lines[2]));
            }
        }
    }
}
