using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Framework.Tests.DeliveryServicesFrameworkWeb;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.StoreFront.Authentication.PasswordManager;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Framework.Tests.PasswordManagerInstaller
{
    /// <summary>The password manager (087) added to a deployed StoreFront authentication service.</summary>
    [Collection("DeliveryServicesFramework")]
    public class PasswordManagerInstallerTests
    {
        private const string ExplicitSection =
            "<explicitAuthentication><routeTable><routes><add name='StartExplicitAuthentication' url='ExplicitAuth/Start'><defaults>" +
            "<add param='accountManagerFactoryName' value='old' /><add param='conversationFactory' value='conv' />" +
            "<add param='claimsFactoryName' value='claims' /></defaults></add></routes></routeTable></explicitAuthentication>";

        private static AuthenticationService Deploy(FrameworkFixture fixture, bool withExplicit, bool withPasswordManager)
        {
            MemoryIisManager.Reset(fixture.InstallDir);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "log"));
            EventLog.CreateEventSource("Seed", "Obrotro Delivery Services");
            new MemoryIisManager().CreateAppPool(AppPoolConstants.DEFAULT_APP_POOL_NAME, "NT AUTHORITY\\NETWORK SERVICE", null);
            var webClass = FrameworkFixture.NewClass("WebApplication");
            webClass.Type = WebApplicationConstants.WebApplicationClassID;
            webClass.InstanceFactoryType = typeof(WebApplicationInstance).AssemblyQualifiedName;
            webClass.DirectoryPath = Path.Combine(fixture.InstallDir, "WebApplication");
            webClass.TemplateFiles = new FolderDTO { Name = "Template", AuthFlags = -1, Files = new[] { new FileDTO { Name = "web.config", AuthFlags = -1 } }, Folders = new FolderDTO[0] };
            Directory.CreateDirectory(Path.Combine(webClass.DirectoryPath, "Template"));
            File.WriteAllText(Path.Combine(webClass.DirectoryPath, "Template", "web.config"),
                "<configuration><configSections>" + (withExplicit ? "<section name='explicitAuthentication' type='" +
                typeof(Obrotro.DeliveryServices.Authentication.Explicit.Configuration.ExplicitAuthenticationSection).AssemblyQualifiedName +
                "' />" : "") + "<sectionGroup name='obrotro.deliveryservices'><section name='windowsEventLogger' type='System.Configuration.IgnoreSection, System.Configuration' />" +
                "</sectionGroup></configSections>" + (withExplicit ? ExplicitSection : "") +
                "<obrotro.deliveryservices><windowsEventLogger sourceName='_' /></obrotro.deliveryservices><system.web><httpRuntime /></system.web><system.webServer />" +
                "<system.diagnostics><sharedListeners><add name='obrotroTraceListener' type='System.Diagnostics.TextWriterTraceListener' initializeData='t.log' maxFileSizeKB='1' /></sharedListeners></system.diagnostics></configuration>");
            fixture.Controller.AddClass(webClass);
            var passwordManagerClass = FrameworkFixture.NewClass("PasswordManager", WebApplicationConstants.WebApplicationClassID);
            passwordManagerClass.Type = FeatureConstants.PasswordManagerFeatureType;
            passwordManagerClass.DirectoryPath = Path.Combine(fixture.InstallDir, "PasswordManager");
            passwordManagerClass.PowerShellSnapin = "Obrotro.DeliveryServices.Framework.Commands";
            passwordManagerClass.PowerShellAddCmdlet = "Add-DSWebFeature";
            fixture.Controller.AddClass(passwordManagerClass);

            var webApp = (WebApplicationInstance)fixture.Controller.CreateInstance(webClass, null, Data("SiteID", "1", "VirtualPath", "/Citrix/Auth"));
            if (withPasswordManager)
            {
                fixture.Controller.CreateInstance(passwordManagerClass, webApp, Data());
            }

            var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = webApp.ConfigLocation }, ConfigurationUserLevel.None);
            return new AuthenticationService(1, "/Citrix/Auth", "Auth", configuration, Guid.Empty, webApp.Id, new Dictionary<string, string>());
        }

        private static InstanceProperties Data(params string[] pairs)
        {
            var data = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) data[pairs[i]] = pairs[i + 1];
            return new InstanceProperties(data, new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", Guid.NewGuid().ToString() } }));
        }

        private static void Cleanup()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
        }

        [Fact]
        public void ThePasswordManagerIsAddedUnderTheRootAndBecomesTheAccountManagerFactory()
        {
            using (var fixture = new FrameworkFixture())
            {
                var service = Deploy(fixture, withExplicit: true, withPasswordManager: false);
                var installer = new Obrotro.StoreFront.Authentication.PasswordManager.PasswordManagerInstaller(new DefaultFrameworkManagementFactory().Create(), null, null);

                installer.AddPasswordManager(service);

                var root = fixture.Controller.FeatureInstances.OfType<IWebApplicationInstance>().Single();
                Assert.Single(fixture.Controller.GetChildInstancesOfClass(root, FeatureConstants.PasswordManagerFeatureType));
                var saved = new XmlDocument();
                saved.Load(service.ConfigurationFile);
                Assert.Equal("passwordManagerSelfServiceAccountManagement",
                    saved.SelectSingleNode("//explicitAuthentication//add[@param='accountManagerFactoryName']/@value").Value);
                Assert.Equal("conv", saved.SelectSingleNode("//explicitAuthentication//add[@param='conversationFactory']/@value").Value);
                Cleanup();
            }
        }

        [Fact]
        public void WithoutExplicitAuthenticationItThrowsAndSavesNothing()
        {
            using (var fixture = new FrameworkFixture())
            {
                var service = Deploy(fixture, withExplicit: false, withPasswordManager: true);
                string before = File.ReadAllText(service.ConfigurationFile);
                var installer = new Obrotro.StoreFront.Authentication.PasswordManager.PasswordManagerInstaller(new DefaultFrameworkManagementFactory().Create(), null, null);

                var error = Assert.Throws<Exception>(() => installer.AddPasswordManager(service));

                Assert.Equal("The explicit authentication configuration was not found.", error.Message);
                Assert.Equal(before, File.ReadAllText(service.ConfigurationFile));
                Assert.Equal(2, fixture.Controller.FeatureInstances.Count());
                Cleanup();
            }
        }
    }
}
