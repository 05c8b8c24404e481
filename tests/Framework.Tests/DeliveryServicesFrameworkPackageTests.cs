using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.FeatureData;
using Obrotro.DeliveryServices.Framework.FeatureData.Interface;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Install.ZipPackage;
using Obrotro.DeliveryServices.Framework.Utilities;
using Xunit;

namespace Framework.Tests.DeliveryServicesFramework
{
    [Collection("DeliveryServicesFramework")]
    public class FeaturePackageTests
    {
        [Fact]
        public void PackageIsExtractedToATemporaryFolderThatDisposeRemoves()
        {
            using (var fixture = new FrameworkFixture())
            {
                var type = Guid.NewGuid();
                string package = fixture.WritePackage("StoreService", type, "<multiplicity>1</multiplicity>");

                string extracted;
                using (var extractor = new Extractor(package))
                {
                    var featureClass = extractor.ExtractFeatureClass();
                    Assert.Equal(type, featureClass.Type);
                    Assert.Equal("StoreService", featureClass.Name);
                    Assert.Equal(1, featureClass.Multiplicity);
                    extracted = extractor.TemporaryDirectory.FullName;
                    Assert.True(File.Exists(Path.Combine(extracted, "Template", "web.config")));
                }

                Assert.False(Directory.Exists(extracted));
            }
        }

        // Granting the administrators' rights on the installed folder needs Windows ACLs, so these
        // follow the install job up to its refusals, which come first.
        [Fact]
        public void InstallRefusesAnInstalledClassAndLeavesNoExtraction()
        {
            using (var fixture = new FrameworkFixture())
            {
                var installed = fixture.AddClass("StoreService");
                string package = fixture.WritePackage("StoreService", installed.Type);

                Assert.Throws<FeatureAlreadyInstalledException>(() => fixture.Controller.InstallFeatureClassFromFile(package));
                Assert.Empty(Directory.GetDirectories(new DSPath(fixture.InstallDir).FeaturesPath));
            }
        }

        [Fact]
        public void DisabledToggleRefusesOnePackageAndSkipsItInABatch()
        {
            using (var fixture = new FrameworkFixture())
            {
                const string disabled = "<properties><property name=\"FeatureToggleName\" value=\"StoreFrontCloudAdmin\" /></properties>";
                string refused = fixture.WritePackage("CloudAdmin", Guid.NewGuid(), disabled);

                Assert.Throws<FeatureDisabledException>(() => fixture.Controller.InstallFeatureClassFromFile(refused));

                var progress = new List<int>();
                fixture.Controller.InstallFeaturePackages(new List<string> { refused }, progress.Add);
                Assert.Empty(fixture.Controller.FeatureClasses);
                Assert.Equal(new[] { 100 }, progress);
            }
        }

        [Fact]
        public void PackageDependencyTestReportsMissingParent()
        {
            using (var fixture = new FrameworkFixture())
            {
                var parent = FrameworkFixture.NewClass("Parent");
                string child = fixture.WritePackage("Child", Guid.NewGuid(), "<parentType>" + parent.Type + "</parentType>");
                Assert.False(fixture.Controller.TestFeatureClassDependancyFromFile(child));

                parent.DirectoryPath = fixture.InstallDir;
                fixture.Controller.AddClass(parent);
                Assert.True(fixture.Controller.TestFeatureClassDependancyFromFile(child));
            }
        }

        [Fact]
        public void PackageKeywordsGiveParentDependenciesAndToggles()
        {
            using (var fixture = new FrameworkFixture())
            {
                Guid parent = Guid.NewGuid(), direct = Guid.NewGuid(), indirect = Guid.NewGuid();
                string package = fixture.WritePackage("Keyed", Guid.NewGuid(), keywords:
                    "parent=" + parent + ";directDependencies=" + direct + ";indirectDependencies=" + indirect + ";onpremDeploy=false;broken");

                var info = PackageInfo.BuildPackageInfo(new FileInfo(package), fixture.Controller);

                Assert.Equal(parent, info.ParentIdentifier);
                Assert.Equal(new[] { direct, indirect }, info.Dependencies.Select(d => d.DependentId));
                Assert.Equal(new[] { true, false }, info.Dependencies.Select(d => d.IsDirect));
                Assert.Null(info.FeatureClass);
                Assert.True(PackageInfo.IsPackageToggledOff(info));
            }
        }

        [Fact]
        public void MetadataWithoutAFeatureClassOrMalformedIsRefused()
        {
            var empty = "<feature-metadata xmlns=\"http://obrotro.com/delivery-services/1-0/feature/metadata\" />";
            Assert.Throws<FeatureMetadataException>(() => FeatureMetadata.Read(new MemoryStream(Encoding.UTF8.GetBytes(empty))));
            Assert.Throws<FeatureMetadataException>(() => FeatureMetadata.Read(new MemoryStream(Encoding.UTF8.GetBytes("<feature-metadata"))));
        }
    }

    [Collection("DeliveryServicesFramework")]
    public class FeatureToggleTests
    {
        private sealed class FileLocation : IFeatureDataLocationProvider
        {
            public string Path { get; set; }

            public string GetRepositoryPath() { return Path; }
        }

        [Fact]
        public void ControllerStatesOverrideDevDefaultsAndUnknownTogglesAreOn()
        {
            var state = new FeatureToggleState(
                new[] { new FeatureState("StoreFrontCloudAdmin", true) },
                new[] { new FeatureState("StoreFrontCloudAdmin", false), new FeatureState("Other", false) });

            Assert.True(state.IsEnabled("StoreFrontCloudAdmin"));
            Assert.False(state.IsEnabled("Other"));
            Assert.True(state.IsEnabled("NeverListed"));
        }

        [Fact]
        public void FeatureDataIsSavedAndReloadedWithSameNamesReplaced()
        {
            string file = Path.Combine(Path.GetTempPath(), "dsfw-" + Guid.NewGuid().ToString("N"), "FeatureData.xml");
            try
            {
                var location = new FileLocation { Path = file };
                var controller = FeatureDataController.GetController(location, false);
                Assert.Empty(controller.FeatureStates);

                controller.SetFeatureState(new[] { new FeatureState("A", false), new FeatureState("B", true) });
                controller.SetFeatureState(new[] { new FeatureState("A", true) });
                controller.Save();

                var reloaded = FeatureDataController.GetController(location, false);
                Assert.Equal(new[] { "B", "A" }, reloaded.FeatureStatesName);
                Assert.True(reloaded.GetFeatureState("A").IsEnabled);
                reloaded.RemoveFeatureState("B");
                Assert.Null(reloaded.GetFeatureState("B"));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }
    }

    public class FrameworkUtilityTests
    {
        [Fact]
        public void ConfigAssemblyVersionsAreSetToMajorMinor()
        {
            var config = new XmlDocument();
            config.LoadXml("<configuration><a type=\"Obrotro.DeliveryServices.Store.Core, Version=3.12.0.42, Culture=neutral\">" +
                           "<b type=\"Other.Lib, Version=3.12.0.42\" /></a></configuration>");

            UpgradeUtilities.ReversionConfigFile(new Version(3, 15, 2000, 7), config);

            Assert.Equal("Obrotro.DeliveryServices.Store.Core, Version=3.15.0.0, Culture=neutral", config.SelectSingleNode("//a/@type").Value);
            Assert.Equal("Other.Lib, Version=3.12.0.42", config.SelectSingleNode("//b/@type").Value);
        }

        [Fact]
        public void CustomLogPathKeepsTheDefaultsTrailingSeparator()
        {
            Assert.Equal(@"D:\Logs\", new DSPath("C:\\DS", @"D:\Logs").LogPath);
            Assert.Equal(Path.Combine("C:\\DS", DSPath.DefaultLogsPath), new DSPath("C:\\DS", "").LogPath);
            Assert.Throws<ArgumentNullException>(() => new DSPath(""));
        }

        [Fact]
        public void ServersAreEqualByNamesIgnoringCase()
        {
            Assert.Equal(new ServerInfo("HOST", "host.example"), new ServerInfo("host", "HOST.example"));
            Assert.NotEqual(new ServerInfo("host", "a.example"), new ServerInfo("host", "b.example"));
        }
    }
}
