using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;
using Xunit;

namespace Framework.Tests.DeliveryServicesFramework
{
    [Collection("DeliveryServicesFramework")]
    public class FrameworkControllerTenantTests
    {
        private const string Thumbprint = "0123456789abcdef0123456789abcdef01234567";

        [Fact]
        public void TenantsNeedMultipleTenancyModeAndUniqueTrimmedNames()
        {
            using (var fixture = new FrameworkFixture())
            {
                var controller = fixture.Controller;
                Assert.Throws<MultipleTenancyModeRequiredException>(() => controller.AddTenant("Sales"));

                // Only what bool.TryParse reads as true switches the mode on.
                controller.SetFrameworkProperty(FrameworkControllerBase.TenancyModePropertyKey, "1");
                Assert.False(controller.IsMultipleTenancyMode);
                controller.SetFrameworkProperty(FrameworkControllerBase.TenancyModePropertyKey, " TRUE ");

                var tenant = controller.AddTenant(" Sales ");
                Assert.Equal("Sales", tenant.Name);
                Assert.Throws<DuplicateTenantException>(() => controller.AddTenant("sales"));
                Assert.Throws<ArgumentOutOfRangeException>(() => controller.AddTenant("   "));
                Assert.Throws<ArgumentOutOfRangeException>(() => controller.AddTenant(Obrotro.DeliveryServices.Framework.Tenant.FrameworkTenant.DefaultTenantId, "Other"));
                Assert.Equal(new[] { tenant.Id }, controller.Tenants.Select(t => t.Id));
            }
        }

        [Fact]
        public void CertificatesBelongToOneOwnerAndOnlyItsInstancesMayUseThem()
        {
            using (var fixture = new FrameworkFixture())
            {
                var controller = fixture.Controller;
                controller.SetFrameworkProperty(FrameworkControllerBase.TenancyModePropertyKey, "true");
                var sales = controller.AddTenant("Sales");
                var hr = controller.AddTenant("HR");
                var service = fixture.AddClass("Service");
                var salesInstance = fixture.Create(service, tenant: sales.Id.ToString());
                var hrInstance = fixture.Create(service, tenant: hr.Id.ToString());

                Assert.Throws<ArgumentOutOfRangeException>(() => controller.AddTenantCertificateOwnership(sales.Id, "not-a-thumbprint"));
                controller.AddTenantCertificateOwnership(sales.Id, Thumbprint);
                // Stored upper case, so either case names the same certificate.
                controller.AddTenantCertificateOwnership(sales.Id, Thumbprint.ToUpperInvariant());
                Assert.Throws<CertificateOwnershipException>(() => controller.AddTenantCertificateOwnership(hr.Id, Thumbprint.ToUpperInvariant()));

                controller.CheckInstanceCertificateOwnership(salesInstance.Id, Thumbprint);
                Assert.Throws<CertificateOwnershipException>(() => controller.CheckInstanceCertificateOwnership(hrInstance.Id, Thumbprint));
                // Tenant instances cannot own a certificate themselves.
                Assert.Throws<CertificateOwnershipException>(() => controller.AddInstanceCertificateOwnership(hrInstance.Id, new string('A', 40)));
                Assert.Throws<CertificateOwnershipException>(() => controller.CheckInstanceCertificateOwnership(hrInstance.Id, new string('A', 40)));
            }
        }

        [Fact]
        public void SharedInstanceCertificateIsUsableByAnyInstanceButNotTakenByATenant()
        {
            using (var fixture = new FrameworkFixture())
            {
                var controller = fixture.Controller;
                controller.SetFrameworkProperty(FrameworkControllerBase.TenancyModePropertyKey, "true");
                var sales = controller.AddTenant("Sales");
                var service = fixture.AddClass("Service");
                var shared = fixture.Create(service, tenant: Obrotro.DeliveryServices.Framework.Tenant.FrameworkTenant.DefaultTenantId.ToString());
                var salesInstance = fixture.Create(service, tenant: sales.Id.ToString());

                controller.AddInstanceCertificateOwnership(shared.Id, Thumbprint);
                Assert.Equal(Thumbprint.ToUpperInvariant(), shared.Data[FrameworkControllerBase.CertificateThumbprintDataKey]);
                controller.CheckInstanceCertificateOwnership(salesInstance.Id, Thumbprint);
                Assert.Throws<CertificateOwnershipException>(() => controller.AddTenantCertificateOwnership(sales.Id, Thumbprint));
            }
        }

        [Fact]
        public void TenantWithInstancesCannotBeRemoved()
        {
            using (var fixture = new FrameworkFixture())
            {
                var controller = fixture.Controller;
                controller.SetFrameworkProperty(FrameworkControllerBase.TenancyModePropertyKey, "true");
                var sales = controller.AddTenant("Sales");
                var instance = fixture.Create(fixture.AddClass("Service"), tenant: sales.Id.ToString());

                Assert.Throws<TenantOwnsInstancesException>(() => controller.RemoveTenant(sales.Id));
                controller.DeleteInstance(instance.Id, false);
                controller.RemoveTenant(sales.Id);
                Assert.Empty(controller.Tenants);
                Assert.Throws<TenantNotFoundException>(() => controller.RemoveTenant(sales.Id));
            }
        }
    }

    [Collection("DeliveryServicesFramework")]
    public class FrameworkControllerSiteTests
    {
        [Fact]
        public void SitesAreSavedAndTheLastRemovalDropsTheHostBaseProperties()
        {
            using (var fixture = new FrameworkFixture())
            {
                var controller = fixture.Controller;
                Assert.Throws<ArgumentOutOfRangeException>(() => controller.SetSite(1, "ftp://store.example/", "c1"));
                Assert.Empty(controller.GetSites());

                controller.SetSite(1, "https://store.example/", "c1");
                controller.SetSite(1, "https://store2.example/", null);
                Assert.Equal("c1", controller.GetSite(1).Reference);
                Assert.Equal(new Uri("https://store2.example/"), controller.GetSite(1).HostbaseUrl);
                Assert.Equal(2, controller.Saves);

                controller.SetFrameworkProperty(FrameworkControllerBase.FrameworkHostBaseUrlPropertyKey, "https://store2.example/");
                controller.RemoveSite(1);
                Assert.Null(controller.GetSite(1));
                Assert.Null(controller.GetFrameworkProperty(FrameworkControllerBase.FrameworkHostBaseUrlPropertyKey));
            }
        }

        [Fact]
        public void SiteWithWebApplicationsCannotBeRemoved()
        {
            using (var fixture = new FrameworkFixture())
            {
                var controller = fixture.Controller;
                controller.SetSite(2, "http://store.example/", null);
                var webClass = FrameworkFixture.NewClass("WebApplication");
                webClass.Type = FeatureInstanceExtensions.WebApplicationClassId;
                webClass.DirectoryPath = fixture.InstallDir;
                controller.AddClass(webClass);
                var web = fixture.Create(webClass);
                web.Data["SiteID"] = "2";

                Assert.Throws<SiteRemovalException>(() => controller.RemoveSite(2));
                Assert.NotNull(controller.GetSite(2));
            }
        }
    }

    [Collection("DeliveryServicesFramework")]
    public class FrameworkControllerFeatureTests
    {
        [Fact]
        public void CreatedInstanceIsDeployedRegisteredAndNamed()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = fixture.AddClass("Store");
                var instance = fixture.Create(featureClass);

                Assert.True(instance.IsDeployed);
                Assert.Same(instance, fixture.Controller.GetInstance(instance.Id));
                Assert.Same(instance, fixture.Controller.GetInstance(instance.ReadOnlyData["Name"]));
                Assert.Same(featureClass, instance.FeatureClass);
                Assert.Equal(instance.Id, instance.RootInstance);
                Assert.Throws<FeatureInstanceCreationException>(() =>
                    fixture.Controller.CreateInstance(featureClass, null, null, instance.Id));
            }
        }

        [Fact]
        public void MultiplicityCapsChildrenPerParentAndHidesFullClasses()
        {
            using (var fixture = new FrameworkFixture())
            {
                var root = fixture.AddClass("Root");
                var child = fixture.AddClass("Child", root.Type, 1);
                var other = fixture.AddClass("Other", root.Type, 0);
                var parent = fixture.Create(root);

                Assert.Contains(child, fixture.Controller.GetAllowedChildClasses(parent));
                fixture.Create(child, parent);
                Assert.Throws<MaximumInstanceMultiplicityReachedException>(() => fixture.Create(child, parent));
                // A multiplicity of 0 allows none; only a positive one hides the class when full.
                Assert.Throws<MaximumInstanceMultiplicityReachedException>(() => fixture.Create(other, parent));
                Assert.Equal(new[] { other }, fixture.Controller.GetAllowedChildClasses(parent));
                // The cap is per parent.
                fixture.Create(child, fixture.Create(root));
            }
        }

        [Fact]
        public void ClassesNeedTheirDependenciesAndKeepTheirDependents()
        {
            using (var fixture = new FrameworkFixture())
            {
                var missing = Guid.NewGuid();
                var orphan = FrameworkFixture.NewClass("Orphan", dependencies: new FeatureDependency { DependentId = missing });
                orphan.DirectoryPath = fixture.InstallDir;
                var error = Assert.Throws<ClassDependencyNotFoundException>(() => fixture.Controller.AddClass(orphan));
                Assert.Equal(new[] { missing }, error.MissingDependencies);

                var root = fixture.AddClass("Root");
                fixture.AddClass("Child", root.Type);
                Assert.Throws<FeatureDependenciesExistException>(() => fixture.Controller.RemoveClass(root.Type));
                fixture.Create(root);
                Assert.Throws<InstancesOfClassExistException>(() => fixture.Controller.RemoveClass(root.Type));
                Assert.Throws<ClassAlreadyAddedException>(() => fixture.Controller.AddClass(root));
            }
        }

        [Fact]
        public void DirectDependencyMustLiveUnderTheSameRoot()
        {
            using (var fixture = new FrameworkFixture())
            {
                var root = fixture.AddClass("Root");
                var store = fixture.AddClass("Store", root.Type);
                var auth = fixture.AddClass("Auth", root.Type, -1, new FeatureDependency { DependentId = store.Type, IsDirect = true });
                var first = fixture.Create(root);
                var second = fixture.Create(root);
                var storeInstance = fixture.Create(store, first);

                var error = Assert.Throws<FeatureInstanceDependencyNotFoundException>(() => fixture.Create(auth, second));
                Assert.Equal(new[] { store.Type }, error.MissingDependencies);
                var authInstance = fixture.Create(auth, first);
                Assert.Contains(authInstance.AdditionalInstanceDependencies, d => d.DependentId == storeInstance.Id && d.IsDirect);

                // The dependent blocks the deletion of what it depends on.
                Assert.Throws<FeatureInstanceDependenciesExistException>(() => fixture.Controller.DeleteInstance(storeInstance.Id, false));
            }
        }

        [Fact]
        public void IndirectDependencyMustLiveUnderAnotherRoot()
        {
            using (var fixture = new FrameworkFixture())
            {
                var root = fixture.AddClass("Root");
                var store = fixture.AddClass("Store", root.Type);
                var client = fixture.AddClass("Client", root.Type, -1, new FeatureDependency { DependentId = store.Type, IsDirect = false });
                var first = fixture.Create(root);
                fixture.Create(store, first);

                Assert.Throws<FeatureInstanceDependencyNotFoundException>(() => fixture.Create(client, first));
                fixture.Create(client, fixture.Create(root));
            }
        }

        [Fact]
        public void DeletionRefusesOrphansAndRetractsChildrenBeforeParents()
        {
            using (var fixture = new FrameworkFixture())
            {
                var root = fixture.AddClass("Root");
                var child = fixture.AddClass("Child", root.Type);
                var grandChild = fixture.AddClass("GrandChild", child.Type);
                var top = fixture.Create(root);
                var middle = fixture.Create(child, top);
                var leaf = fixture.Create(grandChild, middle);

                Assert.Throws<FeatureInstanceHasChildrenException>(() => fixture.Controller.DeleteInstance(top.Id, false));
                RecordingInstance.Retracted.Clear();
                fixture.Controller.DeleteInstance(top.Id, true);

                Assert.Equal(new[] { leaf.Id, middle.Id, top.Id }, RecordingInstance.Retracted.ToArray());
                Assert.Empty(fixture.Controller.FeatureInstances);
                Assert.Throws<FeatureInstanceNotFoundException>(() => fixture.Controller.DeleteInstance(top.Id, true));
            }
        }

        [Fact]
        public void ClassesInstallParentsAndDependenciesFirst()
        {
            var root = FrameworkFixture.NewClass("Root");
            var store = FrameworkFixture.NewClass("Store", root.Type);
            var auth = FrameworkFixture.NewClass("Auth", root.Type, -1, new FeatureDependency { DependentId = store.Type, IsDirect = true });

            var order = FeatureDependencyHelper.GetClassInstallOrder(new List<FeatureClass> { auth, store, root }).ToList();
            Assert.Equal(new[] { root, store, auth }, order);
            Assert.Equal(new[] { auth.Type, store.Type, root.Type }, FeatureDependencyHelper.GetClassUninstallOrder(order).ToArray());
        }

        [Fact]
        public void ReplicatedFoldersMustBeFullPathsAndAreKeptOnceIgnoringCase()
        {
            using (var fixture = new FrameworkFixture())
            {
                var controller = fixture.Controller;
                Assert.Throws<ArgumentOutOfRangeException>(() => controller.SetReplicatedFolder("relative/folder"));
                string folder = Path.Combine(fixture.InstallDir, "Data");
                controller.SetReplicatedFolder(folder);
                controller.SetReplicatedFolder(folder.ToUpperInvariant());
                Assert.Single(controller.ReplicatedFolderNames);
                controller.RemoveReplicatedFolder(folder);
                Assert.Empty(controller.ReplicatedFolderNames);
            }
        }
    }
}
