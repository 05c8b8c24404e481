using System;
using System.IO;
using System.Linq;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.WindowsServices.Domain;
using Obrotro.StoreFront.WindowsServices.Domain;
using Xunit;

namespace Framework.Tests.StoreFrontCmdlets
{
    /// <summary>The StoreFront module's domain services (254): added as a Windows service feature, read back as Get-STFDomainService does.</summary>
    [Collection("DeliveryServicesFramework")]
    public class StoreFrontDomainServicesTests
    {
        // The installer adds the host under its service names; a reader by name finds only the host of that name.
        [Fact]
        public void ADomainServiceIsAddedUnderItsNamesAndReadBackByName()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = FrameworkFixture.NewClass("DomainServices");
                featureClass.Type = FeatureConstants.DomainServicesFeatureType;
                featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, "DomainServices");
                featureClass.PowerShellAddCmdlet = "Add-DSBasicFeature";
                featureClass.PowerShellSnapin = "Obrotro.DeliveryServices.Framework.Commands";
                fixture.Controller.AddClass(featureClass);
                var management = new FrameworkManagement(fixture.Controller);

                new DomainServicesInstaller(management, null, null).AddDomainService("/opt/dds", startService: false);

                var instance = fixture.Controller.FeatureInstances.Single();
                Assert.Equal("DefaultDomainService", instance.Data["Name"]);
                Assert.Equal("ObrotroDefaultDomainService", instance.ReadOnlyData["WindowsServiceName"]);
                Assert.Equal("/opt/dds", instance.ParameterData["Folder"]);
                // The host's feature instance points at its configuration once deployed.
                string config = Path.Combine(fixture.InstallDir, "dds.config");
                File.WriteAllText(config, "<configuration />");
                instance.Data["ConfigLocation"] = config;

                var read = (DomainService)management.GetConfigBasedFeature(new DomainServicesServiceFactory { DomainServiceName = "defaultdomainservice" });

                Assert.Equal("DefaultDomainService", read.Name);
                Assert.Equal(instance.Id, read.FeatureInstanceId);
                Assert.Throws<Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException>(
                    () => management.GetConfigBasedFeature(new DomainServicesServiceFactory { DomainServiceName = "Other" }));
            }
        }
    }
}
