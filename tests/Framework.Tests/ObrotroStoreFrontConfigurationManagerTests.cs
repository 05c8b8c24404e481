namespace Framework.Tests.StoreFrontConfigurationManager
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using Framework.Tests.DeliveryServicesFramework;
    using Framework.Tests.DeliveryServicesFrameworkWeb;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Install.Exceptions;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;
    using Xunit;

    /// <summary>
    /// A service's factory as the StoreFront parts write them: its instances' configuration as a plain feature.
    /// </summary>
    internal sealed class PlainFeatureFactory : IConfigBasedFeatureFactory
    {
        public Guid FeatureType { get; set; }

        public bool ShouldProcess(IFeatureInstance featureInstance) => true;

        public ConfigBasedFeature Get(IFeatureInstance featureInstance, Configuration configuration)
            => new ConfigBasedFeature(configuration, Guid.Empty, featureInstance.Id, false);
    }

    [Collection("DeliveryServicesFramework")]
    public class ObrotroStoreFrontConfigurationManagerTests
    {
        private static IFeatureInstance CreateWithConfig(FrameworkFixture fixture, FeatureClass featureClass, string configLocation)
        {
            var readOnly = new Dictionary<string, string> { { "Name", featureClass.Name + Guid.NewGuid() } };
            return fixture.Controller.CreateInstance(featureClass, null, new InstanceProperties(
                new Dictionary<string, string> { { "ConfigLocation", configLocation } },
                new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(readOnly)));
        }

        [Fact]
        public void SitesAreRegisteredOnceAndTheFirstGivesTheDefaults()
        {
            using (new FrameworkFixture())
            {
                var management = new DefaultFrameworkManagementFactory().Create();
                Assert.Null(management.GetDefaultHostBaseUrl());
                Assert.Equal(-1, ((FrameworkManagement)management).GetDefaultIISSiteID());

                management.AddSite(3, "https://sf.example/", null);
                Assert.Throws<Exception>(() => management.AddSite(3, "https://other.example/", null));
                management.SetSite(3, "https://other.example/");

                Assert.Equal(new Uri("https://other.example/"), management.GetDefaultHostBaseUrl());
                Assert.Equal(3, ((FrameworkManagement)management).GetDefaultIISSiteID());
            }
        }

        [Fact]
        public void AMissingClassIsInstalledFromItsPackageUnderThePackagesFolder()
        {
            using (var fixture = new FrameworkFixture())
            {
                var installed = fixture.AddClass("Store");
                Directory.CreateDirectory(Path.Combine(fixture.InstallDir, "FeaturePackages"));
                File.Move(fixture.WritePackage("Store", installed.Type), Path.Combine(fixture.InstallDir, "FeaturePackages", "Store.zip"));
                var management = new DefaultFrameworkManagementFactory().Create();

                Assert.Same(installed, management.GetOrInstallClass(installed.Type, "Store"));
                // Another class id reaches the package, whose class is the one installed.
                Assert.Throws<FeatureAlreadyInstalledException>(() => management.GetOrInstallClass(Guid.NewGuid(), "Store"));
            }
        }

        [Fact]
        public void FeaturesAreReadFromTheirConfigurationAndUnreadableOnesAreReportedAndDropped()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = fixture.AddClass("Store");
                string config = Path.Combine(fixture.InstallDir, "web.config");
                File.WriteAllText(config, "<configuration />");
                var good = CreateWithConfig(fixture, featureClass, config);
                string broken = Path.Combine(fixture.InstallDir, "broken.config");
                File.WriteAllText(broken, "<configuration><appSettings>");
                CreateWithConfig(fixture, featureClass, broken);
                var errors = new List<Exception>();
                var management = new FrameworkManagement(fixture.Controller) { ExceptionHandler = errors.Add };

                var features = management.GetConfigBasedFeatures(new PlainFeatureFactory { FeatureType = featureClass.Type });

                Assert.Equal(good.Id, Assert.Single(features).FeatureInstanceId);
                Assert.Single(errors);
                Assert.Throws<FeatureInstanceNotFoundException>(() => management.GetConfigBasedFeature(new PlainFeatureFactory { FeatureType = Guid.NewGuid() }));
            }
        }

        [Fact]
        public void ABasicFeatureIsAddedWithItsFolderAndClassForTheAddCmdlet()
        {
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = fixture.AddClass("ClusterManagement");
                featureClass.PowerShellAddCmdlet = "Add-DSBasicFeature";
                featureClass.PowerShellSnapin = "Obrotro.DeliveryServices.Framework.Commands";
                var install = new InstallBasicBase(new DefaultFrameworkManagementFactory().Create(), null, null);

                var instance = install.Add(featureClass.Type, "/opt/cm", Guid.Empty, eventSource: "Cluster");

                Assert.Equal(featureClass.Type.ToString(), instance.ParameterData["FeatureClassId"]);
                Assert.Equal("/opt/cm", instance.ParameterData["Folder"]);
                Assert.Equal("/opt/cm", instance.Data["DeployFolder"]);
                Assert.Equal("Cluster", instance.Data["EventSource"]);
                Assert.Equal("Add-DSBasicFeature", instance.ReadOnlyData["Cmdlet"]);
                Assert.Throws<FeatureClassNotFoundException>(() => install.Add(Guid.NewGuid(), "/opt/cm", Guid.Empty));
            }
        }

        [Fact]
        public void IisPoolsAreReusedAndTakenPathsAndMissingSitesAreRefused()
        {
            string root = Path.Combine(Path.GetTempPath(), "cm-iis-" + Guid.NewGuid().ToString("N"));
            MemoryIisManager.Reset(root);
            var iis = new IISUtilities();

            Assert.Same(iis.CreateStoppedApplicationPool("Store"), iis.CreateStoppedApplicationPool("Store"));
            Assert.Single(MemoryIisManager.Pools);
            Assert.Equal(1, iis.GetDefaultIISSiteId());

            iis.VerifyVirtualPathFree("/Obrotro/Store", 1);
            new MemoryIisManager().CreateApplication(MemoryIisManager.Site, "/Obrotro/Store", Path.Combine(root, "Store"));
            Assert.Throws<WebApplicationAlreadyExists>(() => iis.VerifyVirtualPathFree("/Obrotro/Store", 1));
            Assert.Contains("7", Assert.Throws<WebSiteNotFoundException>(() => iis.VerifyIISSite(7)).Message);
            Directory.Delete(root, true);
        }

        [Fact]
        public void CertificatesAreFoundAndRemovedByThumbprintInAnyCase()
        {
            var certificate = new X509Certificate2(Convert.FromBase64String(
                "MIIBezCCASWgAwIBAgIUWEMTHwv94LhPAkzBgQO7VNNU2xswDQYJKoZIhvcNAQELBQAwEjEQMA4GA1UEAwwHY20tdGVzdDAeFw0yNjEyMTQwMTI3MjJaFw0zNjEyMTEwMTI3MjJaMBIxEDAOBgNVBAMMB2NtLXRlc3QwXDANBgkqhkiG9w0BAQEFAANLADBIAkEAxMzfmTGLOPfL0J8pVKuN3Q8IKHHyA25iTRXv7P7eAnjsFsiSlslBVGqY09xJMGCTbd4ZHjiXasO86xd8Ug37GQIDAQABo1MwUTAdBgNVHQ4EFgQU8SCvWq5irenmHPT3Gxkp4HJ25gIwHwYDVR0jBBgwFoAU8SCvWq5irenmHPT3Gxkp4HJ25gIwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAANBAG8fPryXMXhd3LQa72kh2cGfBht9KA84zODekHYvDIjxJ677RwxLaXoNmHgoZ+cyXX4tzpVqTCVjUlSeGhU2ETk="));
            var management = new CertificateManagement();

            management.AddCertificate(certificate);
            Assert.Equal(certificate.RawData, management.GetCertificate(certificate.Thumbprint.ToLowerInvariant()).RawData);
            management.RemoveCertificate(certificate.Thumbprint.ToLowerInvariant());

            Assert.Null(management.GetCertificate(certificate.Thumbprint));
        }
    }
}
