using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.ResourcesCommon.Installer;
using Xunit;

namespace Framework.Tests.ResourcesCommonInstaller
{
    /// <summary>Add-DSResourcesCommon (208) in pwsh on the built module, against a file-based framework of the test's own.</summary>
    [Collection("DeliveryServicesFramework")]
    public class ResourcesCommonInstallerTests
    {
        // A failure is written as an error record and the script goes on; the feature is then added
        // under its parent, recorded with the cmdlet and the part's snap-in.
        [Fact]
        public void AddReportsAnUnknownParentAndAddsTheFeatureUnderItsParent()
        {
            var folder = Path.Combine(Path.GetTempPath(), "rescommon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var controller = Load(folder);
                DSRegistry.SetRegistry(new DSRegistry { FrameworkController = controller, Path = new DSPath(folder) });
                var parentClass = NewClass(folder, "Store", Guid.NewGuid(), Guid.Empty);
                controller.AddClass(parentClass);
                controller.AddClass(NewClass(folder, "ResourcesCommon", ResourcesCoreConstants.RESOURCES_COMMON_CLASS_ID, parentClass.Type));
                var readOnly = new Dictionary<string, string> { { "Name", "Store1" } };
                var parentId = controller.CreateInstance(parentClass, null,
                    new InstanceProperties(new Dictionary<string, string>(), new ReadOnlyDictionary<string, string>(readOnly))).Id;
                controller.Save();
                DSRegistry.Close();

                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
                var script = string.Join("; ",
                    "Import-Module '" + typeof(ResourcesCoreSnapIn).Assembly.Location + "'",
                    "Add-Type -Path '" + typeof(FrameworkController).Assembly.Location + "'",
                    "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'",
                    "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry",
                    "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; $r.FrameworkController.Load()",
                    "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'",
                    "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)",
                    "Add-DSResourcesCommon -ParentInstanceId " + Guid.NewGuid() + " -WarningAction SilentlyContinue 2>&1 | ForEach-Object { 'error: ' + $_.FullyQualifiedErrorId }",
                    "'continued'",
                    "Add-DSResourcesCommon -ParentInstanceId " + parentId + " -WarningAction SilentlyContinue 2>&1 | Out-Null");
                var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -OutputFormat Text -Command -")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true };
                using (var pwsh = Process.Start(start))
                {
                    pwsh.StandardInput.WriteLine(script);
                    pwsh.StandardInput.Close();
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.Contains("error: Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException", output);
                    Assert.True(output.Contains("continued"), output + error.Result);
                }

                var instance = Load(folder).FeatureInstances.Single(i => i.ClassType == ResourcesCoreConstants.RESOURCES_COMMON_CLASS_ID);
                Assert.Equal(parentId, instance.ParentInstance);
                Assert.Equal("Add-DSResourcesCommon", instance.ReadOnlyData["Cmdlet"]);
                Assert.Equal("Obrotro.DeliveryServices.ResourcesCommon.Install", instance.ReadOnlyData["Snapin"]);
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }

        static FrameworkController Load(string folder)
        {
            var controller = new FrameworkController(new Dictionary<string, object> { { "DirectoryPath", folder } });
            controller.Load();
            return controller;
        }

        static FeatureClass NewClass(string folder, string name, Guid type, Guid parentType)
        {
            var featureClass = FrameworkFixture.NewClass(name, parentType);
            featureClass.Type = type;
            featureClass.DirectoryPath = folder;
            featureClass.InstanceFactoryType = typeof(RecordingInstance).FullName;
            featureClass.InstanceFactoryAssemblyPath = typeof(RecordingInstance).Assembly.Location;
            return featureClass;
        }
    }
}
