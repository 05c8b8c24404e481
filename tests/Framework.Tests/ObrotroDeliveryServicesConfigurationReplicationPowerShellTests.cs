using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.Install;
using Xunit;

namespace Framework.Tests.ConfigurationReplicationPowerShell
{
    /// <summary>
    /// The replication writer applies a cluster's instances to the framework controller that the
    /// platform registry names (here the file-based one), reopening DSRegistry as it goes.
    /// </summary>
    [Collection("DeliveryServicesFramework")]
    public class ConfigurationWriterBLTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), "dscr-" + Guid.NewGuid().ToString("N"));

        public ConfigurationWriterBLTests()
        {
            Directory.CreateDirectory(directory);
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
        }

        public void Dispose()
        {
            DSRegistry.Close();
            using (var key = StoreFrontRegistry.GetPlatformKey(true))
            {
                key.DeleteValue(DSRegistry.InstallDirValueName);
                key.DeleteValue(DSRegistry.FrameworkControllerTypeValueName);
                key.DeleteSubKeyTree(DSRegistry.FrameworkControllerDataKeyName);
            }

            Directory.Delete(directory, true);
        }

        private static FeatureInstanceInfo Info(Guid classType, Guid parent, string name, Dictionary<string, string> data)
        {
            var info = new FeatureInstanceInfo { Id = Guid.NewGuid(), ClassType = classType, ParentInstance = parent, Data = data };
            info.ReadOnlyData["Name"] = name;
            return info;
        }

        [Fact]
        public void InstancesAreCreatedUnderTheirParentsAndUpdatesMergeIntoKnownInstances()
        {
            var controller = (FrameworkController)DSRegistry.GetRegistry().FrameworkController;
            var store = FrameworkFixture.NewClass("Store");
            var auth = FrameworkFixture.NewClass("Auth", store.Type);
            store.DirectoryPath = auth.DirectoryPath = directory;
            controller.AddClass(store);
            controller.AddClass(auth);
            var parent = Info(store.Type, Guid.Empty, "Store1", new Dictionary<string, string>());
            var child = Info(auth.Type, parent.Id, "Auth1", new Dictionary<string, string> { { "Port", "443" }, { "Mode", "Forms" } });
            var writer = new ConfigurationWriterBL();

            // The parent is created first in the same call, and the child is found under it.
            writer.AddFeatureInstances(new List<FeatureInstanceInfo> { parent, child }, null);
            var created = DSRegistry.GetRegistry().FrameworkController.GetInstance(child.Id);
            Assert.Equal(new object[] { auth.Type, parent.Id, "443" }, new object[] { created.ClassType, created.ParentInstance, created.Data["Port"] });

            // Unknown ids are skipped; keys missing from an update stay as they were.
            writer.UpdateFeatureInstancesData(new List<FeatureInstanceInfo>
            {
                Info(store.Type, Guid.Empty, "Gone", new Dictionary<string, string> { { "Port", "1" } }),
                new FeatureInstanceInfo { Id = child.Id, Data = new Dictionary<string, string> { { "Port", "80" }, { "Trace", "on" } } },
            });
            var updated = DSRegistry.GetRegistry().FrameworkController.GetInstance(child.Id).Data;
            Assert.Equal(new[] { "80", "Forms", "on" }, new[] { updated["Port"], updated["Mode"], updated["Trace"] });
            Assert.Null(DSRegistry.GetRegistry().FrameworkController.GetInstance("Gone"));
        }
    }

    /// <summary>
    /// The reader's member table as the cluster cmdlet's first result hands it in (PSObject lives in
    /// pwsh only, so the command object is fed there).
    /// </summary>
    public class GetCertificateMemberThumbprintsTests
    {
        [Fact]
        public void MemberHostnamesAreKeptInLowerCaseAndNoResultLeavesNoTable()
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var script = "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.dll") + "'; " +
                "$c = [Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands.GetCertificateMemberThumbprints]::new(); " +
                "$c.SetResult([System.Collections.ObjectModel.Collection[psobject]]::new()); $null -eq $c.ClusterMembers; " +
                "$r = [System.Collections.ObjectModel.Collection[psobject]]::new(); $r.Add([pscustomobject]@{ CertificateThumbprints = @{ 'SF1.Example.com' = 'AB12' } }); " +
                "$c.SetResult($r); $c.ClusterMembers.Keys; $c.ClusterMembers['sf1.example.com']";
            var file = Path.Combine(Path.GetTempPath(), "crps-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(file, script);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -File \"" + file + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                File.Delete(file);
                Assert.True(error.Result == "", error.Result);
                Assert.Equal(new[] { "True", "sf1.example.com", "AB12" }, output.TrimEnd().Replace("\r", "").Split('\n'));
            }
        }
    }
}
