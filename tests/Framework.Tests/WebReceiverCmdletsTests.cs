using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.Features.WebReceiver.Installer;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.WebReceiver.Cmdlets;
using Xunit;

namespace Framework.Tests.WebReceiverCmdlets
{
    /// <summary>The receiver's instance (173) with its IIS deployment left out: Windows' IIS and local groups aren't here.</summary>
    public class DeployedReceiverInstance : WebReceiverInstance
    {
        public DeployedReceiverInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            IsDeployed = true;
        }
    }

    /// <summary>Runs Add-DSWebReceiver (076) in pwsh on the built module.</summary>
    public class WebReceiverCmdletsTests
    {
        [Fact]
        public void AddCreatesTheReceiverWithItsSiteAndReportsEachFailureWithoutStopping()
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "dsreceiver-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var script = string.Join("; ",
                "Import-Module '" + typeof(InstallerConstants).Assembly.Location + "'",
                "$c = [Activator]::CreateInstance([Reflection.Assembly]::LoadFrom('" + typeof(MemoryFrameworkController).Assembly.Location + "').GetType('" + typeof(MemoryFrameworkController).FullName + "'))",
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; $r.FrameworkController = $c; $r.Path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new('" + folder + "')",
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)",
                "function Report($added) { $added | ForEach-Object { if ($_ -is [System.Management.Automation.ErrorRecord]) { 'error: ' + $_.FullyQualifiedErrorId } else { 'added: ' + (@($_.SiteId, $_.VirtualPath, $_.Data['Directory'], $_.Data['ApplicationPool'], $_.Data['DefaultDocuments'], $_.IsDeployed, $_.ReadOnlyData['Cmdlet'], $_.ReadOnlyData['Snapin']) -join '|') } } }",
                "Report (Add-DSWebReceiver 1 /Obrotro/StoreWeb -AppPool StorePool -WarningAction SilentlyContinue 2>&1); 'continued'",
                "$f = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass; $f.Type = [" + typeof(InstallerConstants).FullName + "]::WebReceiverClassGuid; $f.Name = 'WebReceiver'; $f.Multiplicity = -1; $f.ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; $f.DirectoryPath = '" + folder + "'; $f.InstanceFactoryType = '" + typeof(DeployedReceiverInstance).FullName + "'; $f.InstanceFactoryAssemblyPath = '" + typeof(DeployedReceiverInstance).Assembly.Location + "'; $c.AddClass($f)",
                "Report (Add-DSWebReceiver 1 /Obrotro/StoreWeb web StorePool -WarningAction SilentlyContinue 2>&1)",
                "Report (Add-DSWebReceiver 1 /Obrotro/StoreWeb '" + folder + "/web' StorePool 2>&1)");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -OutputFormat Text -Command -")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true };
            try
            {
                using (var pwsh = Process.Start(start))
                {
                    pwsh.StandardInput.WriteLine(script);
                    pwsh.StandardInput.Close();
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.True(error.Result == "", error.Result + output);
                    // Before the receiver's feature package registers its class, the failure is written and the script goes on.
                    Assert.Contains("error: Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException", output);
                    Assert.Contains("continued", output);
                    // A relative folder is refused, though it could be made full.
                    Assert.Contains("error: System.Management.Automation.PSArgumentOutOfRangeException", output);
                    Assert.Contains("added: 1|/Obrotro/StoreWeb|" + folder + "/web|StorePool|Default.htm|True|Add-DSWebReceiver|Obrotro.DeliveryServices.WebReceiver.Installer", output);
                }
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }
    }
}
