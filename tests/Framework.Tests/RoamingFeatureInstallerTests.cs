using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.RoamingFeature.Installer.AccountsUpgrade;
using Xunit;

namespace Framework.Tests.RoamingFeatureInstaller
{
    /// <summary>Add-DSRoaming in pwsh on the built module, against a file-based framework of the test's own.</summary>
    [Collection("DeliveryServicesFramework")]
    public class AddDSRoamingTests : IDisposable
    {
        static readonly Guid RoamingClassId = new Guid("0807E4E3-DBF1-448B-8AE8-70B12913F7DB");
        readonly string folder = Path.Combine(Path.GetTempPath(), "roaming-" + Guid.NewGuid().ToString("N"));
        readonly Guid parentId;

        public AddDSRoamingTests()
        {
            Directory.CreateDirectory(folder);
            var controller = Load();
            DSRegistry.SetRegistry(new DSRegistry { FrameworkController = controller, Path = new DSPath(folder) });
            var parentClass = NewClass("WebApplication", Guid.NewGuid(), Guid.Empty);
            controller.AddClass(parentClass);
            controller.AddClass(NewClass("Roaming", RoamingClassId, parentClass.Type));
            var readOnly = new Dictionary<string, string> { { "Name", "Roaming1" } };
            parentId = controller.CreateInstance(parentClass, null,
                new InstanceProperties(new Dictionary<string, string>(), new ReadOnlyDictionary<string, string>(readOnly))).Id;
            controller.Save();
            DSRegistry.Close();
        }

        FrameworkController Load()
        {
            var controller = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", folder } });
            controller.Load();
            return controller;
        }

        FeatureClass NewClass(string name, Guid type, Guid parentType)
        {
            var featureClass = FrameworkFixture.NewClass(name, parentType);
            featureClass.Type = type;
            featureClass.DirectoryPath = folder;
            featureClass.InstanceFactoryType = typeof(RecordingInstance).FullName;
            featureClass.InstanceFactoryAssemblyPath = typeof(RecordingInstance).Assembly.Location;
            return featureClass;
        }

        (string output, string error) Run(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.DeliveryServices.RoamingFeature.Installer.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.FrameworkController.Load(); " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " + commands + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                return (output, error.Result);
            }
        }

        // An unknown parent is written as a warning and an error record; the known one gets the roaming instance.
        [Fact]
        public void AddCreatesTheRoamingInstanceUnderItsParentAndReportsFailures()
        {
            var (output, error) = Run("Add-DSRoaming -ParentInstanceId " + Guid.NewGuid() + "; Add-DSRoaming -ParentInstanceId " + parentId);

            Assert.Contains("FeatureInstanceNotFoundException", error);
            Assert.Contains("WARNING: The feature could not be added.", output);
            var instance = Load().FeatureInstances.Single(i => i.ClassType == RoamingClassId);
            Assert.Equal(parentId, instance.ParentInstance);
            Assert.True(instance.IsDeployed);
        }

        public void Dispose()
        {
            Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
        }
    }

    /// <summary>The accounts upgrade: roaming records from the old stores, then auth and store configs from the new roaming config.</summary>
    public class AccountsUpgradeTests
    {
        const string Ds = "<configuration><obrotro.deliveryservices>{0}</obrotro.deliveryservices></configuration>";

        static XmlDocument Doc(string inner)
        {
            var doc = new XmlDocument();
            doc.LoadXml(string.Format(Ds, inner));
            return doc;
        }

        static readonly AuthDetails Auth = new AuthDetails
        {
            ServiceBaseUrl = "https://sf.example.com/Obrotro/Authentication/",
            OldConfig = Doc("<certificateManager><certificates><add id='sig1' thumb='AB12' /></certificates></certificateManager>" +
                            "<tokenManager><services><service id='authTp' displayName='Authentication Token Producer'><relyingParties signingId='sig1' /></service></services></tokenManager>")
        };

        static readonly StoreDetails Store = new StoreDetails
        {
            Name = "Store1",
            ServiceRef = "ref1",
            ServiceBaseUrl = "https://sf.example.com/Obrotro/Store1",
            OldConfig = Doc("<serviceRecord srName='Store 1' srID='5ee1e7a4-7a51-4f7b-9a0a-5cbd28d4a1a1'><gateways><gateway id='gw1' default='true' /></gateways>" +
                            "<beacons><internal><beacon id='b1' /></internal><external><beacon id='b2' /><beacon id='gone' /></external></beacons></serviceRecord>")
        };

        static XmlDocument UpgradedRoaming()
        {
            var roaming = Doc("<certificateManager><certificates><clear /><add id='roamSig' thumb='CD34' /></certificates></certificateManager>" +
                              "<tokenManager><services><service id='roamTp'><trustedIssuers><clear /></trustedIssuers></service></services></tokenManager>" +
                              "<roamingRecords><gateways /><beacons><internal /><external /></beacons><serviceRecords /><accounts /></roamingRecords>");
            var old = Doc("<roamingRecords><gateways><gateway id='gw1' name='G1' auth='SmartCard' smartcardfallback='Domain' edition='Enterprise' rwmode='SG_RW'>" +
                          "<location path='https://gw.example.com/' /></gateway></gateways>" +
                          "<beacons><internal><beacon id='b1'><location path='https://in.example.com/' /></beacon></internal>" +
                          "<external><beacon id='b2'><location path='https://out.example.com/' /></beacon></external></beacons></roamingRecords>");
            AccountsUpgrade.UpgradeRoamingDuringUpgrade(roaming, old, Auth, new List<StoreDetails> { Store });
            return roaming;
        }

        [Fact]
        public void UpgradeRoamingCopiesGatewaysBeaconsAuthAndAStoreRecordWithItsAccount()
        {
            var roaming = UpgradedRoaming();

            Assert.Equal("G1", roaming.SelectText("//roamingRecords/gateways/gateway[@id='gw1']/@name"));
            Assert.Equal("AB12", roaming.SelectText("//certificates/add[@id='sig1']/@thumb"));
            var issuer = roaming.SelectElement("//trustedIssuers/add");
            Assert.Equal("authTp", issuer.GetAttribute("id"));
            Assert.Equal("https://sf.example.com/Obrotro/Authentication/auth/v1/token", issuer.GetAttribute("location"));
            Assert.Equal("sig1", issuer.GetAttribute("verifyId"));
            var record = roaming.SelectElement("//serviceRecords/serviceRecord[@serviceRef='ref1']");
            Assert.Equal("Store 1", record.GetAttribute("srName"));
            Assert.Equal("https://sf.example.com/Obrotro/Store1/discovery", record.GetAttribute("srAddress"));
            Assert.Equal("true", record.SelectText("gateways/gateway[@refId='gw1']/@default"));
            Assert.Equal("https://in.example.com/", record.SelectText("beacons/internal/beacon[@id='b1']/location/@path"));
            Assert.Single(record.SelectElements("beacons/external/beacon"));
            Assert.Equal("ref1", roaming.SelectText("//accounts/account[@name='Store1']/annotatedServices/annotatedServiceRecord/@serviceRef"));
        }

        // The auth config takes the roaming signing certificate and token producer as the third items;
        // the store's discovery gets the runtime record (a smart card gateway with a domain fallback publishes domain).
        [Fact]
        public void PostUpgradeUpdatesAuthAndStoreFromTheRoamingConfig()
        {
            var roaming = UpgradedRoaming();
            var auth = Doc("<certificateManager><certificates><clear /><remove id='x' /><add id='sig1' thumb='AB12' /></certificates></certificateManager>" +
                           "<tokenManager><services><service displayName='Authentication Token Producer'><relyingParties><clear /><remove id='y' /><add id='other' /></relyingParties></service></services></tokenManager>");
            var store = Doc("<discovery />");

            AccountsUpgrade.UpdateAuthForRoamingPostUpgrade(auth, Auth, roaming);
            AccountsUpgrade.UpdateStoreForAccountsPostUpgrade(store, Store, Auth, roaming);

            var certificates = auth.SelectElement("//certificates");
            Assert.Equal("roamSig", ((XmlElement)certificates.ChildNodes[2]).GetAttribute("id"));
            var relyingParty = (XmlElement)auth.SelectElement("//relyingParties").ChildNodes[2];
            Assert.Equal("roamTp", relyingParty.GetAttribute("id"));
            Assert.Equal("roamSig", relyingParty.GetAttribute("encipherId"));
            var discovery = store.SelectElement("//discovery");
            Assert.Equal("https://sf.example.com/Obrotro/Store1/endpoints/v1", discovery.GetAttribute("storeendpoint"));
            Assert.Equal("https://sf.example.com/Obrotro/Authentication/endpoints/v1", discovery.GetAttribute("authendpoint"));
            var record = new XmlDocument();
            record.LoadXml(discovery.GetAttribute("serviceRecord"));
            var gateway = record.SelectElement("//*[local-name()='Gateway']");
            Assert.Equal("G1|true|Domain|Enterprise|SG_RW", string.Join("|", new[] { "Name", "Default", "Auth", "Edition", "RewriteMode" }.Select(gateway.GetAttribute)));
            Assert.Equal("https://out.example.com/", record.SelectText("//*[local-name()='External']/*"));
        }
    }
}
