using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Utilities.Exceptions;
using Xunit;

namespace Framework.Tests.DeliveryServicesFrameworkFileBased
{
    /// <summary>
    /// The file-based framework controller, as the platform registry names it to DSRegistry.
    /// </summary>
    [Collection("DeliveryServicesFramework")]
    public class FileBasedFrameworkControllerTests : IDisposable
    {
        private const string Thumbprint = "0123456789ABCDEF0123456789ABCDEF01234567";

        private readonly string directory = Path.Combine(Path.GetTempPath(), "dsfb-" + Guid.NewGuid().ToString("N"));

        public FileBasedFrameworkControllerTests()
        {
            Directory.CreateDirectory(directory);
        }

        private string RepositoryPath
        {
            get { return Path.Combine(directory, "Framework.xml"); }
        }

        private FrameworkController NewController()
        {
            var controller = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", directory } });
            controller.Load();
            return controller;
        }

        private static InstanceProperties Properties(string name, Guid tenant)
        {
            var readOnly = new Dictionary<string, string> { { "Name", name }, { "Tenant", tenant.ToString() } };
            return new InstanceProperties(new Dictionary<string, string> { { "Port", "443" } }, new ReadOnlyDictionary<string, string>(readOnly));
        }

        [Fact]
        public void RegisteredControllerSavesTheFrameworkAndTheNextRegistryLoadsIt()
        {
            using (var key = StoreFrontRegistry.GetPlatformKey(true) ?? Microsoft.Win32.Registry.LocalMachine.CreateSubKey(StoreFrontRegistry.PlatformRegistryKeyPath))
            {
                key.SetValue(DSRegistry.InstallDirValueName, directory);
                key.SetValue(DSRegistry.FrameworkControllerTypeValueName, typeof(FrameworkController).AssemblyQualifiedName);
                using (var data = key.CreateSubKey(DSRegistry.FrameworkControllerDataKeyName))
                {
                    data.SetValue("DirectoryPath", directory);
                }
            }

            DSRegistry.Close();
            try
            {
                var controller = Assert.IsType<FrameworkController>(DSRegistry.GetRegistry().FrameworkController);
                controller.SetFrameworkProperty(FrameworkControllerBase.TenancyModePropertyKey, "true");
                var tenant = controller.AddTenant("Sales");
                controller.AddTenantCertificateOwnership(tenant.Id, Thumbprint);
                var store = FrameworkFixture.NewClass("Store");
                store.DirectoryPath = directory;
                controller.AddClass(store);
                var instance = controller.CreateInstance(store, null, Properties("Store1", tenant.Id));

                DSRegistry.Close();
                var reloaded = DSRegistry.GetRegistry().FrameworkController;

                Assert.NotSame(controller, reloaded);
                Assert.True(reloaded.IsMultipleTenancyMode);
                var loadedTenant = reloaded.Tenants.Single();
                Assert.Equal(new[] { tenant.Id.ToString(), "Sales", Thumbprint },
                    new[] { loadedTenant.Id.ToString(), loadedTenant.Name, loadedTenant.Certificates.Single().Thumbprint });
                var loaded = reloaded.GetInstance(instance.Id);
                Assert.Equal(store.Type, loaded.ClassType);
                Assert.Equal(tenant.Id, loaded.TenantId);
                Assert.True(loaded.IsDeployed);
                Assert.Equal("443", loaded.Data["Port"]);
                Assert.Same(reloaded, reloaded.GetClass(store.Type).FrameworkController);
            }
            finally
            {
                DSRegistry.Close();
                using (var key = StoreFrontRegistry.GetPlatformKey(true))
                {
                    key.DeleteValue(DSRegistry.InstallDirValueName);
                    key.DeleteValue(DSRegistry.FrameworkControllerTypeValueName);
                    key.DeleteSubKeyTree(DSRegistry.FrameworkControllerDataKeyName);
                }
            }
        }

        [Fact]
        public void SaveOverAFileWrittenSinceLoadIsRefusedUntilReloaded()
        {
            NewController().Save();
            // Dated back, so that the next write is seen as newer at any clock resolution.
            File.SetLastWriteTimeUtc(RepositoryPath, DateTime.UtcNow.AddMinutes(-1));
            var first = NewController();
            var second = NewController();

            first.SetFrameworkProperty("HostBaseUrl", "http://localhost/");
            first.Save();

            second.SetFrameworkProperty("Other", "value");
            Assert.Throws<StaleDataException>(() => second.Save());
            Assert.Equal("http://localhost/", NewController().GetFrameworkProperty("HostBaseUrl"));

            // Load reads the newer file over the unsaved change, after which Save goes through.
            second.Load();
            Assert.Null(second.GetFrameworkProperty("Other"));
            second.SetFrameworkProperty("Other", "value");
            second.Save();
            Assert.Equal("value", NewController().GetFrameworkProperty("Other"));
        }

        [Fact]
        public void LoadOfAFileHeldOpenByAWriterFailsAsInUse()
        {
            NewController().Save();
            var controller = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", directory } });
            using (new FileStream(RepositoryPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                var error = Assert.Throws<CannotGetExclusiveAccessException>(() => controller.Load());
                Assert.Equal(RepositoryPath, error.FileName);
                Assert.Throws<CannotGetExclusiveAccessException>(() => new LightweightFrameworkController(new Dictionary<string, object> { { "DirectoryPath", directory } }));
            }

            controller.Load();
        }

        public static IEnumerable<object[]> BrokenFrameworks()
        {
            Func<string, Guid, FeatureInstanceDTO> instance = (tenant, classType) => new FeatureInstanceDTO
            {
                Id = Guid.NewGuid(),
                ClassType = classType,
                AdditionalDependencies = new List<FeatureDependency>(),
                ReadOnlyData = new List<FeatureInstanceDataDTO> { new FeatureInstanceDataDTO { Name = "Tenant", Value = tenant } }
            };
            Func<string, bool, Guid, FrameworkMultiTenantDTO> framework = (tenancy, withTenant, tenantId) =>
            {
                var store = FrameworkFixture.NewClass("Store");
                store.DirectoryPath = "store";
                return new FrameworkMultiTenantDTO
                {
                    FrameworkProperties = new List<FrameworkPropertyDTO> { new FrameworkPropertyDTO { Name = "MultipleTenancyMode", Value = tenancy } },
                    Tenants = withTenant ? new List<FrameworkTenant> { new FrameworkTenant { Id = Guid.NewGuid(), Name = "Sales" } } : new List<FrameworkTenant>(),
                    Features = new FeaturesDTO
                    {
                        FeatureClasses = new List<FeatureClass> { store },
                        FeatureInstances = new List<FeatureInstanceDTO> { instance(tenantId.ToString(), store.Type) }
                    }
                };
            };

            var badTenancyMode = framework("yes", false, FrameworkTenant.DefaultTenantId);
            var tenantsInSingleMode = framework("false", true, FrameworkTenant.DefaultTenantId);
            var unknownTenant = framework("true", true, Guid.NewGuid());
            var badCertificate = framework("true", true, FrameworkTenant.DefaultTenantId);
            badCertificate.Tenants[0].Certificates.Add(new FrameworkTenantCertificate { Thumbprint = "not-a-thumbprint" });
            var missingParent = framework("false", false, FrameworkTenant.DefaultTenantId);
            missingParent.Features.FeatureClasses[0].ParentType = Guid.NewGuid();
            var unknownClass = framework("false", false, FrameworkTenant.DefaultTenantId);
            unknownClass.Features.FeatureInstances[0].ClassType = Guid.NewGuid();

            yield return new object[] { badTenancyMode, typeof(FormatException) };
            yield return new object[] { tenantsInSingleMode, typeof(TenantException) };
            yield return new object[] { unknownTenant, typeof(TenantException) };
            yield return new object[] { badCertificate, typeof(ArgumentOutOfRangeException) };
            yield return new object[] { missingParent, typeof(ParentNotFoundException) };
            yield return new object[] { unknownClass, typeof(Exception) };
        }

        [Theory]
        [MemberData(nameof(BrokenFrameworks))]
        public void LoadRefusesAFrameworkThatBreaksTheTenancyOrClassRules(FrameworkMultiTenantDTO framework, Type cause)
        {
            using (var file = File.Create(RepositoryPath))
            {
                framework.Write(file);
            }

            var controller = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", directory } });
            var error = Assert.Throws<FeaturesDTOException>(() => controller.Load());
            Assert.IsType(cause, error.InnerException);
        }

        [Fact]
        public void LightweightControllerReadsPropertiesAndInstancesOnce()
        {
            var registryData = new Dictionary<string, object> { { "DirectoryPath", directory } };
            var empty = new LightweightFrameworkController(registryData);
            Assert.Empty(empty.FrameworkPropertyNames);
            Assert.Empty(empty.FeatureInstances);

            var controller = NewController();
            DSRegistry.SetRegistry(new DSRegistry { FrameworkController = controller, Path = new DSPath(directory) });
            controller.SetFrameworkProperty("HostBaseUrl", "http://localhost/");
            var store = FrameworkFixture.NewClass("Store");
            store.DirectoryPath = directory;
            controller.AddClass(store);
            var instance = controller.CreateInstance(store, null, Properties("Store1", FrameworkTenant.DefaultTenantId));

            var lightweight = new LightweightFrameworkController(registryData);
            Assert.Equal(new[] { "HostBaseUrl" }, lightweight.FrameworkPropertyNames);
            Assert.Equal("http://localhost/", lightweight.GetFrameworkProperty("HostBaseUrl"));
            Assert.Null(lightweight.GetFrameworkProperty("Missing"));
            var data = lightweight.FeatureInstances.Single();
            Assert.Equal(new object[] { instance.Id, store.Type, FrameworkTenant.DefaultTenantId, true, "443" },
                new object[] { data.Id, data.ClassId, data.TenantId, data.Deployed, data.DataItems["Port"] });
            Assert.Throws<ArgumentException>(() => new LightweightFrameworkController(new Dictionary<string, object> { { "DirectoryPath", 1 } }));
        }

        public void Dispose()
        {
            DSRegistry.Close();
            try
            {
                Directory.Delete(directory, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
