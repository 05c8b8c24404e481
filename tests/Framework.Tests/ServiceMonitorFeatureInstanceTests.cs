using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Http;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance;
using Xunit;

namespace Framework.Tests.ServiceMonitorFeature
{
    /// <summary>
    /// The Service Monitor feature (class 1D0E3648-...) as the framework creates and retracts it, with the
    /// template configuration shipped beside the feature instance's assembly. Building its deployment steps
    /// asks the service control manager whether the firewall runs, which Mono lacks: deploy stops there.
    /// </summary>
    [Collection("DeliveryServicesFramework")]
    public class ServiceMonitorFeatureInstanceTests
    {
        static FeatureClass AddServiceMonitorClass(FrameworkFixture fixture)
        {
            var featureClass = FrameworkFixture.NewClass("ServiceMonitor");
            featureClass.Type = new Guid(Constants.ServiceMonitorFeatureId);
            featureClass.InstanceFactoryType = typeof(ServiceMonitorFeatureInstance).AssemblyQualifiedName;
            featureClass.DirectoryPath = Path.GetDirectoryName(typeof(ServiceMonitorFeatureInstance).Assembly.Location);
            featureClass.TemplateFiles = new FolderDTO { Name = "Template", Files = new[] { new FileDTO { Name = Constants.ConfigurationFile } } };
            fixture.Controller.AddClass(featureClass);
            return featureClass;
        }

        // As the StoreFront's service installer (088/254) passes them.
        static InstanceProperties Data(string folder, string url, string startService = "True")
        {
            var data = new Dictionary<string, string> { { "DeployFolder", folder }, { Constants.EventSourceKey, "" }, { Constants.StartServiceKey, startService } };
            if (url != null)
            {
                data[Constants.ServiceUrlKey] = url;
            }

            return new InstanceProperties(data, new ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", "ServiceMonitor" } }));
        }

        [Fact]
        public void DeployNeedsAServiceUrlAndABooleanStartFlagAndChangesNothingWhenItCannotRun()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = AddServiceMonitorClass(fixture);
                var deployFolder = Path.Combine(fixture.InstallDir, "ServiceMonitor");

                Assert.Equal(Constants.ServiceUrlKey, Assert.Throws<ArgumentNullException>(() => fixture.Controller.CreateInstance(featureClass, null, Data(deployFolder, null))).ParamName);
                Assert.Throws<FormatException>(() => fixture.Controller.CreateInstance(featureClass, null, Data(deployFolder, "http://localhost:8000/StorefrontMonitor", "yes")));
                Assert.Throws<UriFormatException>(() => fixture.Controller.CreateInstance(featureClass, null, Data(deployFolder, "StorefrontMonitor")));
                // With valid data it builds its steps (names, resources) up to the firewall check, where Mono stops it.
                var error = Assert.ThrowsAny<Exception>(() => fixture.Controller.CreateInstance(featureClass, null, Data(deployFolder, "http://localhost:8000/StorefrontMonitor")));
                Assert.Contains("IsFirewallServiceEnabled", error.StackTrace);

                Assert.False(Directory.Exists(deployFolder));
                Assert.Empty(fixture.Controller.GetInstancesOfClass(featureClass.Type));
            }
        }

        [Fact]
        public void RetractRemovesTheGrantsBeforeTheServiceAndItsFilesAndFailsClearlyWithoutWindowsServices()
        {
            using (var fixture = new FrameworkFixture())
            {
                AddServiceMonitorClass(fixture);
                var instance = new ServiceMonitorFeatureInstance(Guid.NewGuid(), new Guid(Constants.ServiceMonitorFeatureId), Guid.Empty,
                    Data(Path.Combine(fixture.InstallDir, "sm"), "http://localhost:8000/StorefrontMonitor"), true, null) { FrameworkController = fixture.Controller };

                Assert.Equal(new[] { typeof(RemoveWindowsFirewallRuleStep), typeof(RemoveUrlPrefixAccessStep), typeof(RemoveServiceStep), typeof(RemoveTemplateFilesStep) },
                    new Deployer(instance).CreateRetractSteps().Select(s => s.GetType()));

                var error = Assert.Throws<PlatformNotSupportedException>(() => instance.Retract(false));
                Assert.Contains(Constants.WindowsServiceName, error.Message);
                Assert.True(instance.IsDeployed);
            }
        }

        [Fact]
        public void TheShippedHostConfigurationHoldsTheEndpointAndEventLoggerTheDeploymentSets()
        {
            var config = new XmlDocument();
            config.Load(Path.Combine(Path.GetDirectoryName(typeof(ServiceMonitorFeatureInstance).Assembly.Location), "Template", Constants.ConfigurationFile));

            // The element the deployment's SetConfigurationAttributeStep writes the ServiceUrl to.
            Assert.NotNull(config.SelectSingleNode("/configuration/obrotro.deliveryservices/hostedServices/services/add[@name='serviceMonitorService']/endpoint/@uri"));
            Assert.NotNull(config.SelectSingleNode("/configuration/" + EventLoggerConstants.EventLoggerConfigPath));
            Assert.Equal("Obrotro.DeliveryServices.ServiceMonitor.Service.ServiceMonitorStartupModule, Obrotro.DeliveryServices.ServiceMonitor.Service",
                config.SelectSingleNode("/configuration/container/components/component[@id='serviceMonitorStartupModule']/@type").Value);
        }
    }
}
