using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance;
using Xunit;
using SyncConstants = Obrotro.DeliveryServices.SubscriptionsSynchroniser.FeatureInstance.Constants;

namespace Framework.Tests.SubscriptionsSynchroniserFeature
{
    /// <summary>
    /// The subscriptions synchronisation feature (class 216AEC1F-...), deployed into the subscriptions store's
    /// service host folder, with the merge files shipped beside the feature instance's assembly.
    /// </summary>
    [Collection("DeliveryServicesFramework")]
    public class SubscriptionsSynchroniserFeatureInstanceTests
    {
        const string HostConfiguration =
            "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\"><section name=\"hostedServices\" type=\"x\" /></sectionGroup></configSections>" +
            "<container><components><component id=\"serviceHostingStartupModule\" type=\"x\" /></components></container>" +
            "<obrotro.deliveryservices><hostedServices><services></services></hostedServices></obrotro.deliveryservices></configuration>";

        static SubscriptionsSynchroniserFeatureInstance NewInstance(FrameworkFixture fixture, string storeDeployFolder)
        {
            var storeClass = FrameworkFixture.NewClass("SubscriptionsStore");
            storeClass.Type = new Guid(SyncConstants.SubscriptionsStoreServiceFeatureId);
            storeClass.DirectoryPath = fixture.InstallDir;
            fixture.Controller.AddClass(storeClass);
            var storeData = storeDeployFolder == null ? new Dictionary<string, string>() : new Dictionary<string, string> { { SyncConstants.DeployFolderKey, storeDeployFolder } };
            fixture.Controller.CreateInstance(storeClass, null, new InstanceProperties(storeData,
                new ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Name", "SubscriptionsStore" } })));

            var syncClass = FrameworkFixture.NewClass("SubscriptionsSynchronisation");
            syncClass.Type = new Guid(SyncConstants.SubscriptionsSynchronisationFeatureId);
            syncClass.InstanceFactoryType = typeof(SubscriptionsSynchroniserFeatureInstance).AssemblyQualifiedName;
            syncClass.DirectoryPath = Path.GetDirectoryName(typeof(SubscriptionsSynchroniserFeatureInstance).Assembly.Location);
            syncClass.TemplateFiles = new FolderDTO { Name = "Template", Files = new FileDTO[0] };
            fixture.Controller.AddClass(syncClass);
            return new SubscriptionsSynchroniserFeatureInstance(Guid.NewGuid(), syncClass.Type, Guid.Empty,
                new InstanceProperties(new Dictionary<string, string>(), new ReadOnlyDictionary<string, string>(new Dictionary<string, string>())), false, null)
                { FrameworkController = fixture.Controller };
        }

        static void Run(MergeConfigurationStep step)
        {
            step.CheckPrerequisites();
            step.Execute(new Dictionary<string, object>());
        }

        [Fact]
        public void TheDeployerNeedsTheSubscriptionsStoreInstanceAndItsDeployFolder()
        {
            using (var fixture = new FrameworkFixture())
            {
                var instance = new SubscriptionsSynchroniserFeatureInstance(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty, null, false, null);
                Assert.Throws<FeatureInstanceNotFoundException>(() => new Deployer(instance));

                Assert.Equal("DeployFolder", Assert.Throws<ArgumentNullException>(() => new Deployer(NewInstance(fixture, null))).ParamName);
            }
        }

        [Fact]
        public void TheMergeJoinsTheSynchroniserToTheStoreHostAndRetractTakesItOutAgain()
        {
            using (var fixture = new FrameworkFixture())
            {
                var deployFolder = Directory.CreateDirectory(Path.Combine(fixture.InstallDir, "SubscriptionsStore")).FullName;
                var configFile = Path.Combine(deployFolder, SyncConstants.ConfigurationFile);
                File.WriteAllText(configFile, HostConfiguration);
                var instance = NewInstance(fixture, deployFolder);
                var deployer = new Deployer(instance);
                var classFolder = Path.GetDirectoryName(typeof(SubscriptionsSynchroniserFeatureInstance).Assembly.Location);

                // CreateDeploymentSteps asks the service control manager about the firewall, which Mono lacks: its merge step, as it builds it.
                Run(new MergeConfigurationStep(Path.Combine(classFolder, SyncConstants.ConfigurationMergeFile), configFile, true));

                var config = new XmlDocument();
                config.Load(configFile);
                var module = Type.GetType(config.SelectSingleNode("/configuration/container/components/component[@id='subscriptionsSynchroniserStartupModule']/@type").Value, true);
                Assert.Equal(typeof(Obrotro.DeliveryServices.SubscriptionsSynchroniser.SubscriptionsSynchroniserStartupModule), module);
                Assert.True(typeof(IStartupModule).IsAssignableFrom(module));
                Assert.Equal(typeof(Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.SubscriptionsSynchroniserConfigSection),
                    Type.GetType(config.SelectSingleNode("//section[@name='subscriptionsSynchronisation']/@type").Value, true));
                var serviceName = config.SelectSingleNode("/configuration/obrotro.deliveryservices/subscriptionsSynchronisation/@serviceName").Value;
                Assert.NotNull(config.SelectSingleNode("/configuration/obrotro.deliveryservices/hostedServices/services/add[@name='" + serviceName + "']/endpoint/@uri"));

                Run(deployer.CreateRetractSteps().OfType<MergeConfigurationStep>().Single());
                config.Load(configFile);
                var expected = new XmlDocument();
                expected.LoadXml(HostConfiguration);
                Assert.Equal(expected.DocumentElement.OuterXml, config.DocumentElement.OuterXml);
            }
        }
    }
}
