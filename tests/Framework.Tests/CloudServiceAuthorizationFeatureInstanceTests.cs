using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Framework.Tests.DeliveryServicesFramework;
using Framework.Tests.DeliveryServicesFrameworkWeb;
using Obrotro.DeliveryServices.Cloud.Authorization.Instance;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Xunit;

namespace Framework.Tests.CloudServiceAuthorization
{
    /// <summary>The cloud service authorization feature (317) as the framework deploys it into a web application.</summary>
    [Collection("DeliveryServicesFramework")]
    public class CloudServiceAuthorizationFeatureInstanceTests
    {
        private static FeatureClass AddClass(FrameworkFixture fixture, string name, Guid type, Type instanceType, string file)
        {
            var featureClass = FrameworkFixture.NewClass(name);
            featureClass.Type = type;
            featureClass.InstanceFactoryType = instanceType.AssemblyQualifiedName;
            featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, name);
            featureClass.TemplateFiles = new FolderDTO { Name = "Template", AuthFlags = -1, Files = new[] { new FileDTO { Name = file, AuthFlags = -1 } }, Folders = new FolderDTO[0] };
            Directory.CreateDirectory(Path.Combine(featureClass.DirectoryPath, "Template"));
            File.WriteAllText(Path.Combine(featureClass.DirectoryPath, "Template", file),
                "<configuration><obrotro.deliveryservices><windowsEventLogger sourceName=\"_\" /></obrotro.deliveryservices>" +
                "<system.web><httpRuntime /></system.web><system.webServer />" +
                "<system.diagnostics><sharedListeners><add name=\"obrotroTraceListener\" /></sharedListeners></system.diagnostics></configuration>");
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
        public void FeatureIsCopiedIntoItsWebApplicationAndRemovedAgain()
        {
            using (var fixture = new FrameworkFixture())
            {
                MemoryIisManager.Reset(fixture.InstallDir);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "log"));
                EventLog.CreateEventSource("Seed", "Obrotro Delivery Services");
                new MemoryIisManager().CreateAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME, "NT AUTHORITY\\NETWORK SERVICE", null);
                var webClass = AddClass(fixture, "WebApplication", WebApplicationConstants.WebApplicationClassID, typeof(WebApplicationInstance), "web.config");
                var authClass = AddClass(fixture, "CloudServiceAuthorization", Guid.NewGuid(), typeof(CloudServiceAuthorizationFeatureInstance), "authorization.config");
                var webApp = fixture.Controller.CreateInstance(webClass, null, Data("SiteID", "1", "VirtualPath", "/Citrix/Store"));
                string file = Path.Combine(fixture.InstallDir, "Citrix", "Store", "authorization.config");

                var feature = fixture.Controller.CreateInstance(authClass, webApp, Data());

                Assert.IsType<CloudServiceAuthorizationFeatureInstance>(feature);
                Assert.True(feature.IsDeployed);
                Assert.True(File.Exists(file));
                fixture.Controller.DeleteInstance(feature.Id, false);
                Assert.False(File.Exists(file));
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }
    }
}
