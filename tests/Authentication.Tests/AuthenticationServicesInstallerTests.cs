using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Xunit;

namespace Authentication.Tests.AuthenticationServicesInstaller
{
    /// <summary>A protocol's instance as its feature package makes it; deploying only marks it.</summary>
    public class DeployedProtocolInstance : FeatureInstanceBase
    {
        public DeployedProtocolInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            IsDeployed = true;
        }
    }

    /// <summary>The framework controller as a host's storage joins it; nothing is stored.</summary>
    public sealed class MemoryFrameworkController : FrameworkControllerBase
    {
        public override void Load() { }

        public override void Save() { }

        protected override void CreateInStorage(FeatureClass featureClass) { }

        protected override void DeleteFromStorage(FeatureClass featureClass) { }

        protected override void CreateInStorage(IFeatureInstance instance) { }

        protected override void DeleteFromStorage(IFeatureInstance instance) { }
    }

    /// <summary>Runs Add-DSAuthenticationProtocol in pwsh on the built module.</summary>
    public class AuthenticationServicesInstallerTests
    {
        [Fact]
        public void EachPipedClassIdAddsItsProtocolUnderTheAuthenticationService()
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "dsauth-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var script = string.Join("; ",
                "Import-Module '" + Path.Combine(built, "Obrotro.DeliveryServices.Authentication.Services.Installer.dll") + "'",
                "Add-Type -Path '" + typeof(MemoryFrameworkController).Assembly.Location + "', '" + Path.Combine(built, "Obrotro.DeliveryServices.CoreUtilities.dll") + "'",
                "$c = New-Object " + typeof(MemoryFrameworkController).FullName,
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; $r.FrameworkController = $c; $r.Path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new('" + folder + "')",
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)",
                "function NewClass($type, $parent) { $f = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass; $f.Type = $type; $f.Name = 'C' + $type.ToString('N'); $f.ParentType = $parent; $f.Multiplicity = -1; $f.ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; $f.DirectoryPath = '" + folder + "'; $f.InstanceFactoryType = '" + typeof(DeployedProtocolInstance).FullName + "'; $f.InstanceFactoryAssemblyPath = '" + typeof(DeployedProtocolInstance).Assembly.Location + "'; $c.AddClass($f); $f }",
                "$auth = NewClass ([Obrotro.DeliveryServices.Authentication.Services.Installer.AuthenticationCoreConstants]::AuthenticationServiceClassId) ([guid]::Empty)",
                "$ro = New-Object 'System.Collections.Generic.Dictionary[string,string]'; $ro['Name'] = 'Auth'",
                "$service = $c.CreateInstance($auth, $null, [Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties]::new((New-Object 'System.Collections.Generic.Dictionary[string,string]'), [Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary[string,string]]::new($ro)))",
                "$forms = NewClass ([guid]::NewGuid()) $auth.Type",
                "$added = @([guid]::NewGuid(), $forms.Type) | Add-DSAuthenticationProtocol -ParentInstanceId $service.Id.ToString() -WarningAction SilentlyContinue 2>&1",
                "$added | ForEach-Object { if ($_ -is [System.Management.Automation.ErrorRecord]) { 'error: ' + $_.FullyQualifiedErrorId } else { 'added: ' + ($_.ParentInstance -eq $service.Id) + ' ' + ($_.ClassType -eq $forms.Type) + ' ' + $_.ReadOnlyData['Cmdlet'] + ' ' + $_.ReadOnlyData['Snapin'] } }");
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
                    // The unknown class fails alone (a non-terminating error); the protocol after it is still added.
                    Assert.Contains("error: Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException", output);
                    Assert.Contains("added: True True Add-DSAuthenticationProtocol Obrotro.DeliveryServices.Authentication.Services.Install", output);
                }
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                System.Diagnostics.Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }
    }
}
