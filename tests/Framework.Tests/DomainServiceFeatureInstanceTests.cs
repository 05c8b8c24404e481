using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DomainService.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Xunit;

namespace Framework.Tests.DomainServiceFeature
{
    /// <summary>
    /// The Domain Service feature (class 88E61A71-...) as the framework creates and deploys it, on the
    /// template configuration shipped beside the feature instance's assembly.
    /// </summary>
    [Collection("DeliveryServicesFramework")]
    public class DomainServiceFeatureInstanceTests
    {
        static FeatureClass AddDomainServiceClass(FrameworkFixture fixture)
        {
            var featureClass = FrameworkFixture.NewClass("DomainService");
            featureClass.Type = new Guid(Constants.DomainServiceFeatureId);
            featureClass.InstanceFactoryType = typeof(DomainServiceFeatureInstance).AssemblyQualifiedName;
            featureClass.DirectoryPath = Path.GetDirectoryName(typeof(DomainServiceFeatureInstance).Assembly.Location);
            featureClass.TemplateFiles = new FolderDTO { Name = "Template", Files = new[] { new FileDTO { Name = Constants.ConfigurationFile } } };
            fixture.Controller.AddClass(featureClass);
            return featureClass;
        }

        static DomainServiceFeatureInstance NewInstance(FrameworkFixture fixture, string deployFolder)
        {
            return new DomainServiceFeatureInstance(Guid.NewGuid(), new Guid(Constants.DomainServiceFeatureId), Guid.Empty,
                new InstanceProperties(new Dictionary<string, string> { { Constants.DeployFolderKey, deployFolder } },
                    new ReadOnlyDictionary<string, string>(new Dictionary<string, string>())), true, null) { FrameworkController = fixture.Controller };
        }

        [Fact]
        public void DeployNeedsADeployFolderAndStopsBeforeAnyChangeWithoutWindowsServices()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = AddDomainServiceClass(fixture);
                var deployFolder = Path.Combine(fixture.InstallDir, "DefaultDomainServices");
                InstanceProperties Data(string folder) => new InstanceProperties(new Dictionary<string, string> { { Constants.DeployFolderKey, folder } },
                    new ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", "DefaultDomainService" } }));

                Assert.Equal("DeployFolder", Assert.Throws<ArgumentNullException>(() => fixture.Controller.CreateInstance(featureClass, null, Data(""))).ParamName);
                var error = Assert.Throws<PlatformNotSupportedException>(() => fixture.Controller.CreateInstance(featureClass, null, Data(deployFolder)));

                Assert.Contains(Constants.DefaultDomainServiceName, error.Message);
                Assert.False(Directory.Exists(deployFolder));
                Assert.Empty(fixture.Controller.GetInstancesOfClass(featureClass.Type));
            }
        }

        [Fact]
        public void DeploymentInstallsTheServiceOnceItsFilesAreCopiedAndStartsItOnlyWhenAsked()
        {
            using (var fixture = new FrameworkFixture())
            {
                AddDomainServiceClass(fixture);
                var instance = NewInstance(fixture, Path.Combine(fixture.InstallDir, "ds"));

                var started = new Deployer(instance, null, null, "Source", true).CreateDeploymentSteps().Select(s => s.GetType()).ToList();
                var notStarted = new Deployer(instance, null, null, "Source", false).CreateDeploymentSteps().Select(s => s.GetType()).ToList();

                Assert.Equal(new[]
                {
                    typeof(CreateLocalGroupStep), typeof(CreateLocalGroupStep), typeof(EnsureServiceNotInstalledStep), typeof(CreateDirectoryStep),
                    typeof(CopyTemplateFilesStep), typeof(InstallServiceStep), typeof(GrantFolderPermissionStep),
                    typeof(Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing.GrantAccessToCircularTracingFolderStep),
                    typeof(SetEventSourceStep), typeof(SetServiceStartModeStep), typeof(StartServiceStep)
                }, started);
                Assert.Equal(started.Take(9), notStarted);
            }
        }

        [Fact]
        public void TheCopiedHostConfigurationRunsTheDomainServicesModuleAndHoldsTheEventLoggerSection()
        {
            using (var fixture = new FrameworkFixture())
            {
                AddDomainServiceClass(fixture);
                var deployFolder = Directory.CreateDirectory(Path.Combine(fixture.InstallDir, "ds")).FullName;
                var copy = new Deployer(NewInstance(fixture, deployFolder), null, null, null, false).CreateDeploymentSteps().OfType<CopyTemplateFilesStep>().Single();
                copy.CheckPrerequisites(new Dictionary<string, object>());
                copy.Execute(new Dictionary<string, object>());

                var config = new XmlDocument();
                config.Load(Path.Combine(deployFolder, Constants.ConfigurationFile));
                var module = Type.GetType(config.SelectSingleNode("/configuration/container/components/component[@id='domainServicesStartupModule']/@type").Value, true);
                Assert.Equal(typeof(Obrotro.DeliveryServices.DomainServices.StartupModule.DomainServicesStartupModule), module);
                Assert.True(typeof(IStartupModule).IsAssignableFrom(module));
                // Where SetEventSourceStep writes the event source (it needs Windows' event log registry).
                Assert.NotNull(config.SelectSingleNode("/configuration/" + EventLoggerConstants.EventLoggerConfigPath));
            }
        }

        [Fact]
        public void RetractRemovesTheSharedGroupsOnlyWithTheLastInstanceAndFailsClearlyWithoutWindowsServices()
        {
            using (var fixture = new FrameworkFixture())
            {
                AddDomainServiceClass(fixture);
                var instance = NewInstance(fixture, Path.Combine(fixture.InstallDir, "ds"));
                var deployer = new Deployer(instance);

                Assert.Equal(2, deployer.CreateRetractSteps(false).Count(s => s is RemoveLocalGroupStep));
                Assert.DoesNotContain(deployer.CreateRetractSteps(true), s => s is RemoveLocalGroupStep);
                Assert.IsType<RemoveServiceStep>(deployer.CreateRetractSteps(true)[0]);

                Assert.Throws<PlatformNotSupportedException>(() => instance.Retract(false));
                Assert.True(instance.IsDeployed);
            }
        }
    }
}
