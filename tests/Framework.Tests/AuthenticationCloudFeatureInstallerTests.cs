using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Framework.Tests.DeliveryServicesFrameworkWeb;
using Obrotro.DeliveryServices.Authentication.Cloud.FeatureInstaller;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Xunit;

namespace Framework.Tests.CloudFeatureInstaller
{
    /// <summary>The cloud forms protocol feature (016) as the framework deploys it into a web application.</summary>
    [Collection("DeliveryServicesFramework")]
    public class CloudFeatureInstallerTests
    {
        private const string WebConfig =
            "<configuration><obrotro.deliveryservices><windowsEventLogger sourceName=\"_\" />" +
            "<cryptography><hmac><add name=\"logoffTicket\" key=\"kept\" /><add name=\"cloudRelayState\" key=\"\" /></hmac></cryptography></obrotro.deliveryservices>" +
            "<system.web><httpRuntime /></system.web><system.webServer />" +
            "<system.diagnostics><sharedListeners><add name=\"obrotroTraceListener\" /></sharedListeners></system.diagnostics></configuration>";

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

        private static InstanceProperties Data(params string[] pairs)
        {
            var data = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) data[pairs[i]] = pairs[i + 1];
            return new InstanceProperties(data, new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", Guid.NewGuid().ToString() }, { "Tenant", Guid.NewGuid().ToString() } }));
        }

        [Fact]
        public void DeployingGivesTheWebApplicationItsOwnRelayStateKey()
        {
            using (var fixture = new FrameworkFixture())
            {
                MemoryIisManager.Reset(fixture.InstallDir);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "log"));
                EventLog.CreateEventSource("Seed", "Obrotro Delivery Services");
                new MemoryIisManager().CreateAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME, "NT AUTHORITY\\NETWORK SERVICE", null);
                var webClass = AddClass(fixture, "WebApplication", WebApplicationConstants.WebApplicationClassID, typeof(WebApplicationInstance), "web.config");
                var cloudClass = AddClass(fixture, "CloudForms", Guid.NewGuid(), typeof(FeatureInstance), "cloud.aspx");
                var webApp = (WebApplicationInstance)fixture.Controller.CreateInstance(webClass, null, Data("SiteID", "1", "VirtualPath", "/Citrix/Auth"));

                var feature = fixture.Controller.CreateInstance(cloudClass, webApp, Data());

                Assert.True(feature.IsDeployed);
                Assert.True(File.Exists(Path.Combine(fixture.InstallDir, "Citrix", "Auth", "cloud.aspx")));
                var config = new XmlDocument();
                config.Load(webApp.ConfigLocation);
                var key = config.SelectSingleNode("//hmac/add[@name='cloudRelayState']/@key").Value;
                Assert.Equal(64, Convert.FromBase64String(key).Length);
                Assert.Equal("kept", config.SelectSingleNode("//hmac/add[@name='logoffTicket']/@key").Value);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }
    }
}
