using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.InstallController;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Obrotro.DeliveryServices.InstallController.Framework;
using Xunit;

namespace Install.Tests.InstallController
{
    /// <summary>
    /// The install controller as the installer's custom actions drive it: version snapshots kept under
    /// the backup folder (framework file in the framework's own format, instance backups, app pools,
    /// groups), the install-time framework controller, and the preserved registry values.
    /// </summary>
    public class InstallControllerTests : IDisposable
    {
        static readonly Guid ClassId = Guid.NewGuid(), InstanceId = Guid.NewGuid();
        readonly string root = Path.Combine(Path.GetTempPath(), "ic-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        /// <summary>A Framework.xml as the framework (197) writes it.</summary>
        static void WriteFrameworkFile(string folder)
        {
            var dto = new FrameworkMultiTenantDTO
            {
                FrameworkProperties = new List<FrameworkPropertyDTO> { new FrameworkPropertyDTO { Name = "Mode", Value = "cluster" } },
                Tenants = new List<FrameworkTenant>(),
                ReplicatedFolders = new List<string>(),
                IISSites = new List<SiteDTO>(),
                Features = new FeaturesDTO
                {
                    FeatureClasses = new List<FeatureClass> { new FeatureClass { Type = ClassId, Name = "Store", Version = "3.0.0.0", DirectoryPath = "/fp/Store", InstanceFactoryType = "Store.Factory", ClassDependencies = new List<FeatureDependency>() } },
                    FeatureInstances = new List<FeatureInstanceDTO>
                    {
                        new FeatureInstanceDTO
                        {
                            Id = InstanceId, ClassType = ClassId, Deployed = true,
                            Data = new List<FeatureInstanceDataDTO> { new FeatureInstanceDataDTO { Name = "DeployFolder", Value = "/inetpub/Store" } },
                            ReadOnlyData = new List<FeatureInstanceDataDTO>(), ParameterData = new List<FeatureInstanceDataDTO>()
                        }
                    }
                }
            };
            Directory.CreateDirectory(folder);
            using (var stream = File.Create(Path.Combine(folder, "Framework.xml"))) dto.Write(stream);
        }

        [Fact]
        public void InstalledVersionsReadsCompleteSnapshotsAndSkipsOthers()
        {
            var snapshot = Path.Combine(root, "3.0.0.0");
            WriteFrameworkFile(Path.Combine(snapshot, "Framework"));
            var instanceFolder = Directory.CreateDirectory(Path.Combine(snapshot, "Instances", InstanceId.ToString())).FullName;
            File.WriteAllText(Path.Combine(instanceFolder, "web.config"), "<configuration><appSettings /></configuration>");
            var accounts = Directory.CreateDirectory(Path.Combine(snapshot, "Accounts")).FullName;
            File.WriteAllLines(Path.Combine(accounts, InstanceId + ".apppool"), new[] { "StorePool", @"NT AUTHORITY\NETWORK SERVICE" });
            File.WriteAllLines(Path.Combine(accounts, "FeatureGroupMembership.grps"), new[] { @"StoreUsers|Store users|HOST\alice;HOST\bob" });
            File.WriteAllText(Path.Combine(snapshot, "BackupCompletedDateTime.txt"), "done");
            Directory.CreateDirectory(Path.Combine(root, "not-a-version"));

            var controller = new ConfigurationController(root, false);

            var data = Assert.Single(controller.InstalledVersions).Value;
            Assert.Equal(new Version(3, 0, 0, 0), data.InstalledVersion);
            Assert.True(data.IsComplete);
            Assert.Equal("cluster", data.FrameworkController.GetFrameworkProperty("Mode"));
            Assert.Equal("/inetpub/Store", data.FrameworkController.GetInstance(InstanceId).Data["DeployFolder"]);
            Assert.Equal("appSettings", data.InstanceBackups[InstanceId].ConfigurationFile.DocumentElement.FirstChild.Name);
            Assert.Equal("StorePool", data.ServiceAppPools[InstanceId].Name);
            Assert.Equal(new[] { @"HOST\alice", @"HOST\bob" }, Assert.Single(data.ServiceGroups).Members);
            // A complete snapshot is handed back as it is, never taken again.
            Assert.Same(data, controller.CreateVersionSnapshot(new Version(3, 0, 0, 0)));
        }

        [Fact]
        public void FrameworkControllerSavesInTheFrameworksFormat()
        {
            WriteFrameworkFile(root);
            var args = new Dictionary<string, object> { { "DirectoryPath", root } };
            var controller = new FrameworkController(args);
            controller.Load();
            controller.SetFrameworkProperty("Mode", "single");
            controller.Save();

            var reloaded = new FrameworkController(args);
            reloaded.Load();
            Assert.Equal("single", reloaded.GetFrameworkProperty("Mode"));
            using (var stream = File.OpenRead(Path.Combine(root, "Framework.xml")))
                Assert.Equal("single", Assert.Single(FrameworkMultiTenantDTO.Read(stream).FrameworkProperties).Value);
        }

        [Fact]
        public void PreservedRegistryValuesSerializeForTheCustomAction()
        {
            var lookup = new PreserveRegistryLookup { new PreserveRegistryLookupEntry(@"SOFTWARE\Obrotro\Plugins", "IsEnabled") { Value = "True" } };

            var read = (PreserveRegistryLookup)new XmlSerializer(typeof(PreserveRegistryLookup)).Deserialize(new StringReader(lookup.GetSerializedList()));

            var entry = Assert.Single(read);
            Assert.Equal(new[] { @"SOFTWARE\Obrotro\Plugins", "IsEnabled", "True" }, new[] { entry.RegistryKey, entry.Name, entry.Value });
        }
    }
}
