using System;
using System.Diagnostics;
using System.IO;
using Authentication.Tests.AuthenticationServicesInstaller;
using Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer;
using Xunit;

namespace Authentication.Tests.PnaRedirectInstaller
{
    /// <summary>Runs Add-DSPnaProtocolRedirect in pwsh on the built module (097).</summary>
    public class PnaRedirectInstallerTests
    {
        [Fact]
        public void AddPutsTheRedirectUnderItsParentAndReportsAMissingClassWithoutStopping()
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "dspna-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var script = string.Join("; ",
                "Import-Module '" + typeof(PnaRedirectSnapIn).Assembly.Location + "'",
                "Add-Type -Path '" + typeof(MemoryFrameworkController).Assembly.Location + "', '" + Path.Combine(built, "Obrotro.DeliveryServices.CoreUtilities.dll") + "'",
                "$c = New-Object " + typeof(MemoryFrameworkController).FullName,
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; $r.FrameworkController = $c; $r.Path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new('" + folder + "')",
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)",
                "function NewClass($type, $parent) { $f = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass; $f.Type = $type; $f.Name = 'C' + $type.ToString('N'); $f.ParentType = $parent; $f.Multiplicity = -1; $f.ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; $f.DirectoryPath = '" + folder + "'; $f.InstanceFactoryType = '" + typeof(DeployedProtocolInstance).FullName + "'; $f.InstanceFactoryAssemblyPath = '" + typeof(DeployedProtocolInstance).Assembly.Location + "'; $c.AddClass($f); $f }",
                "$web = NewClass ([guid]::NewGuid()) ([guid]::Empty)",
                "$ro = New-Object 'System.Collections.Generic.Dictionary[string,string]'; $ro['Name'] = 'Web'",
                "$app = $c.CreateInstance($web, $null, [Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties]::new((New-Object 'System.Collections.Generic.Dictionary[string,string]'), [Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary[string,string]]::new($ro)))",
                "function Report($added) { $added | ForEach-Object { if ($_ -is [System.Management.Automation.ErrorRecord]) { 'error: ' + $_.FullyQualifiedErrorId } else { 'added: ' + ($_.ParentInstance -eq $app.Id) + ' ' + ($_.ClassType -eq [" + typeof(PnaRedirectInstallerConstants).FullName + "]::PnaRedirectClassId) + ' ' + $_.ReadOnlyData['Cmdlet'] + ' ' + $_.ReadOnlyData['Snapin'] } } }",
                "Report (Add-DSPnaProtocolRedirect -ParentInstanceId $app.Id.ToString() -WarningAction SilentlyContinue 2>&1); 'continued'",
                "$null = NewClass ([" + typeof(PnaRedirectInstallerConstants).FullName + "]::PnaRedirectClassId) $web.Type",
                "Report (Add-DSPnaProtocolRedirect -ParentInstanceId $app.Id.ToString() 2>&1)");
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
                    // Before the feature package registers the redirect class, the cmdlet writes the failure and the script goes on.
                    Assert.Contains("error: Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException", output);
                    Assert.Contains("continued", output);
                    Assert.Contains("added: True True Add-DSPnaProtocolRedirect Obrotro.DeliveryServices.PnaProtocol.Redirect.Install", output);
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
