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
using Obrotro.DeliveryServices.Workflow.NFuse.Installer;
using Xunit;

namespace Framework.Tests.NFuseWorkflowInstaller
{
    /// <summary>Add-DSNFuseWorkflow in pwsh on the built module, against a file-based framework of the test's own.</summary>
    [Collection("DeliveryServicesFramework")]
    public class NFuseWorkflowInstallerTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "nfuse-" + Guid.NewGuid().ToString("N"));
        readonly Guid parentId;

        // The framework holds a parent class with one instance, and the NFuse workflow class under it.
        public NFuseWorkflowInstallerTests()
        {
            Directory.CreateDirectory(folder);
            var controller = Load();
            DSRegistry.SetRegistry(new DSRegistry { FrameworkController = controller, Path = new DSPath(folder) });
            var parentClass = NewClass("Store", Guid.NewGuid(), Guid.Empty);
            controller.AddClass(parentClass);
            controller.AddClass(NewClass("NFuseWorkflow", Constants.FeatureClassId, parentClass.Type));
            var readOnly = new Dictionary<string, string> { { "Name", "Store1" } };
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

        // Returns what pwsh writes to its output and error streams, with the framework registered in the session.
        (string output, string error) Run(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(built, "Obrotro.DeliveryServices.Workflow.NFuse.Installer.dll");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + module + "'; " +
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

        // The framework file is saved first; the configuration level the save then records in the
        // registry, which pwsh on Linux lacks, fails and is reported as the cmdlet's failure.
        [Fact]
        public void AddCreatesTheWorkflowUnderItsParentInstance()
        {
            Run("Add-DSNFuseWorkflow -ParentInstanceId " + parentId);

            var instance = Load().FeatureInstances.Single(i => i.ClassType == Constants.FeatureClassId);
            Assert.Equal(parentId, instance.ParentInstance);
            Assert.True(instance.IsDeployed);
        }

        // A failure is written as a warning and an error record, not thrown; nothing is created.
        [Fact]
        public void AnUnknownParentIsReportedAsAFailure()
        {
            var (output, error) = Run("Add-DSNFuseWorkflow -ParentInstanceId " + Guid.NewGuid());

            Assert.Contains("FeatureInstanceNotFoundException", error);
            Assert.Contains("WARNING: The feature could not be added.", output);
            Assert.DoesNotContain(Load().FeatureInstances, i => i.ClassType == Constants.FeatureClassId);
        }

        public void Dispose()
        {
            // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
            Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
        }
    }
}
