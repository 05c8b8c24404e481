using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.InstallController;
using Xunit;
using Actions = Obrotro.DeliveryServices.InstallControllerCustomAction.CustomActions;

namespace Install.Tests.InstallControllerCustomAction
{
    /// <summary>
    /// The install controller's custom actions as the installer runs them: each action in a process of
    /// its own (here an AppDomain whose HKLM, kept by Mono in files, lies in a temporary folder), the
    /// deferred ones given the data that PopulateCustomActionData put in the property named after them.
    /// </summary>
    public class CustomActionsTests : IDisposable
    {
        const string OneTime = @"SOFTWARE\Obrotro\DeliveryServicesManagement\Plugins\OneTimeConfiguration";
        static readonly string DataFile = Path.Combine(ConfigurationController.BackupLocationRoot, "CustomActionData.dict").Replace('\\', '/');
        readonly string root = Path.Combine(Path.GetTempPath(), "icca-" + Guid.NewGuid().ToString("N"));
        readonly List<AppDomain> domains = new List<AppDomain>();

        public void Dispose()
        {
            domains.ForEach(AppDomain.Unload);
            if (Directory.Exists(root)) Directory.Delete(root, true);
            File.Delete(DataFile);
        }

        /// <summary>A new installer process on the machine whose registry lies under root.</summary>
        Machine Start()
        {
            var domain = AppDomain.CreateDomain(root + domains.Count, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            domains.Add(domain);
            var machine = (Machine)domain.CreateInstanceAndUnwrap(typeof(Machine).Assembly.FullName, typeof(Machine).FullName);
            machine.UseRegistryIn(root);
            machine.Set(@"SOFTWARE\Obrotro\DeliveryServices", "InstallDir", root);
            return machine;
        }

        static Session Populated()
        {
            var session = new Session(new StringWriter()) { ["ProductVersion"] = "3.5.0.0" };
            Assert.Equal(ActionResult.Success, Actions.PopulateCustomActionData(session));
            return session;
        }

        [Fact]
        public void PopulateCustomActionDataHandsTheVersionToEachDeferredActionAndHidesCancel()
        {
            var log = new StringWriter();
            var session = new Session(log) { ["ProductVersion"] = "3.5.0.0" };

            Assert.Equal(ActionResult.Success, Actions.PopulateCustomActionData(session));

            foreach (var action in new[] { "ConfigurePreInstallConfiguration", "ConfigurePostInstallConfiguration", "SnapshotConfiguration", "RemoveConfiguredFeatures", "ConfigureInstallation", "UpgradeCertificateGeneration" })
                Assert.Equal("3.5.0.0", new CustomActionData(session[action])["Version"]);
            Assert.Equal("CommonData: 1: 2 2: 0" + Environment.NewLine, log.ToString());
        }

        [Fact]
        public void ReinstallKeepsTheOneTimeSettingUnlessRolledBack()
        {
            var data = Populated();
            var pre = data["ConfigurePreInstallConfiguration"];
            var post = data["ConfigurePostInstallConfiguration"];
            Start().Set(OneTime, "IsEnabled", "False");

            // Rolled back: the saved value is dropped and the new install's value stays.
            Start().Run(Actions.ConfigurePreInstallConfiguration, pre);
            Assert.True(File.Exists(DataFile));
            Start().Run(Actions.RollbackConfigurationCleanUp, "");
            Assert.False(File.Exists(DataFile));
            var machine = Start();
            machine.Set(OneTime, "IsEnabled", "True");
            machine.Run(Actions.ConfigurePostInstallConfiguration, post);
            Assert.Equal("True", Start().Get(OneTime, "IsEnabled"));

            // Installed: the value saved before the install is written back once, over the new one.
            Start().Set(OneTime, "IsEnabled", "False");
            var log = Start().Run(Actions.ConfigurePreInstallConfiguration, pre);
            machine = Start();
            machine.Set(OneTime, "IsEnabled", "True");
            machine.Run(Actions.ConfigurePostInstallConfiguration, post);
            Assert.Equal("False", Start().Get(OneTime, "IsEnabled"));
            Assert.False(File.Exists(DataFile));

            // Progress 0 of 2 starts a bar of 2 ticks and moves it one tick; each later report moves it one more.
            Assert.Equal(1, Regex.Matches(log, "Progress: 1: 0 2: 2 3: 0 4: 0").Count);
            Assert.Equal(3, Regex.Matches(log, "Progress: 1: 2 2: 1 3: 1").Count);
        }

        [Fact]
        public void RemoveRfWAppDataFolderDeletesOnlyTheWebReceiversAppData()
        {
            string receiver = Path.Combine(root, "Receiver"), store = Path.Combine(root, "Store");
            Directory.CreateDirectory(Path.Combine(receiver, "App_Data"));
            Directory.CreateDirectory(Path.Combine(store, "App_Data"));
            FeatureInstanceDTO Instance(Guid classId, string folder) => new FeatureInstanceDTO
            {
                Id = Guid.NewGuid(), ClassType = classId, Deployed = true,
                Data = new List<FeatureInstanceDataDTO> { new FeatureInstanceDataDTO { Name = "DeployFolder", Value = folder } },
                ReadOnlyData = new List<FeatureInstanceDataDTO>(), ParameterData = new List<FeatureInstanceDataDTO>()
            };
            var framework = new FrameworkMultiTenantDTO
            {
                FrameworkProperties = new List<FrameworkPropertyDTO>(), Tenants = new List<FrameworkTenant>(),
                ReplicatedFolders = new List<string>(), IISSites = new List<SiteDTO>(),
                Features = new FeaturesDTO
                {
                    FeatureClasses = new List<FeatureClass>(),
                    FeatureInstances = new List<FeatureInstanceDTO> { Instance(new Guid("d1f86b08-6a5e-4552-b773-ff7a84edd904"), receiver), Instance(Guid.NewGuid(), store) }
                }
            };
            using (var stream = File.Create(Path.Combine(root, "Framework.xml"))) framework.Write(stream);
            var machine = Start();
            machine.Set(@"Software\Obrotro\DeliveryServices\FrameworkControllerData", "DirectoryPath", root);

            machine.Run(Actions.RemoveRfWApp_DataFolder, "");

            Assert.False(Directory.Exists(Path.Combine(receiver, "App_Data")));
            Assert.True(Directory.Exists(receiver));
            Assert.True(Directory.Exists(Path.Combine(store, "App_Data")));
        }

        /// <summary>The side of the test that lives in the action's AppDomain.</summary>
        public sealed class Machine : MarshalByRefObject
        {
            static RegistryKey Hklm => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            /// <summary>Mono reads MONO_REGISTRY_PATH once an AppDomain first opens a key; it is put back at once.</summary>
            public void UseRegistryIn(string folder)
            {
                var previous = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
                try { Hklm.OpenSubKey("Software")?.Close(); }
                finally { Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", previous); }
            }

            /// <summary>Runs a deferred action as the installer does, with its CustomActionData, and gives back its log.</summary>
            public string Run(Func<Session, ActionResult> action, string customActionData)
            {
                var log = new StringWriter();
                Assert.Equal(ActionResult.Success, action(new Session(log) { ["CustomActionData"] = customActionData }));
                return log.ToString();
            }

            public void Set(string key, string name, string value)
            {
                using (var k = Hklm.CreateSubKey(key)) k.SetValue(name, value);
            }

            public object Get(string key, string name)
            {
                using (var k = Hklm.OpenSubKey(key)) return k?.GetValue(name);
            }
        }
    }
}
