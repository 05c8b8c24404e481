using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.FrameworkPowerShell
{
    /// <summary>
    /// The framework business layer runs its commands through a runner factory in pwsh (PSObject lives there
    /// only); the runner answers each command text as the framework script module would.
    /// </summary>
    public class FrameworkBLTests
    {
        const string Setup = @"$b = [AppDomain]::CurrentDomain.BaseDirectory
foreach ($n in 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces', 'Obrotro.DeliveryServices.Admin.SnapIn.Interfaces',
    'Obrotro.StoreFront.Model', 'Obrotro.DeliveryServices.Admin.Framework.PowerShell.Interfaces', 'Obrotro.DeliveryServices.Admin.Framework.PowerShell') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
Invoke-Expression @'
using namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
using namespace System.Collections.ObjectModel
using namespace System.Management.Automation
class Runner : ICommandRunner {
    [hashtable]$Reply = @{}
    [System.Collections.Generic.List[string]]$Seen = [System.Collections.Generic.List[string]]::new()
    [void] RunCommand([IPowerShellCommand]$command) {
        $this.Seen.Add($command.CommandText + $command.ParametersText)
        $results = [Collection[PSObject]]::new()
        foreach ($o in @($this.Reply[$command.CommandText])) { if ($null -ne $o) { $results.Add([psobject]$o) } }
        $command.SetResult($results)
    }
}
class Factory : ICommandRunnerFactory {
    [string]$Folder
    [bool]$IsUsableProcessExecutionPolicy
    [bool]$CanVerifySigningBlock
    [Runner]$Runner = [Runner]::new()
    [bool] CheckPowerShellUsability() { return $true }
    [bool] CheckPowerShellUsability([string]$psPath) { return $true }
    [ICommandRunner] Create() { return $this.Runner }
    [ICommandRunner] Create([bool]$forceNewRunspace) { return $this.Runner }
    [void] RegisterModule([IPowerShellModuleProvider]$module) {}
    [void] RegisterSnapin([string]$snapinName) {}
    [void] Dispose() {}
}
'@
$f = [Factory]::new()
$bl = [Obrotro.DeliveryServices.Admin.Framework.PowerShell.FrameworkBL]::new($f)
function Deployment { [Runtime.Serialization.FormatterServices]::GetUninitializedObject([Obrotro.StoreFront.Model.StoreFrontDeployment]) }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "fw-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(file, Setup + script);
            try
            {
                var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -File \"" + file + "\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
                start.EnvironmentVariables["BUILT"] = built;
                using (var pwsh = Process.Start(start))
                {
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.True(pwsh.ExitCode == 0 && error.Result == "", output + error.Result);
                    return output.TrimEnd().Split('\n');
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Several store deployments (one a site) give the multiple-IIS mode without asking the stored mode;
        // otherwise the stored name is read back: empty is Unspecified, an unknown name throws, and a mode
        // set goes to the cmdlet by its name.
        [Fact]
        public void OperationModeComesFromTheDeploymentsOrTheStoredName()
        {
            var lines = Run(@"
$f.Runner.Reply['Get-STFDeployment'] = @((Deployment), (Deployment), 'warning')
""many $($bl.GetAdminConsoleOperationMode())""
$f.Runner.Reply['Get-STFDeployment'] = @((Deployment), 'warning')
$f.Runner.Reply['Get-DSAdminConsoleOperationMode'] = [pscustomobject]@{ AdminConsoleOperationMode = 'Full' }
""one $($bl.GetAdminConsoleOperationMode())""
$f.Runner.Reply['Get-DSAdminConsoleOperationMode'] = [pscustomobject]@{ AdminConsoleOperationMode = '' }
""empty $($bl.GetAdminConsoleOperationMode())""
$f.Runner.Reply['Get-DSAdminConsoleOperationMode'] = [pscustomobject]@{ AdminConsoleOperationMode = 'full' }
try { $bl.GetAdminConsoleOperationMode() } catch { ""unknown $($_.Exception.InnerException.GetType().Name)"" }
$bl.SetAdminConsoleOperationMode('MultipleTenant')
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "many MultipleIIS", "one Full", "empty Unspecified", "unknown ArgumentOutOfRangeException",
                "Get-STFDeployment", "Get-STFDeployment", "Get-DSAdminConsoleOperationMode",
                "Get-STFDeployment", "Get-DSAdminConsoleOperationMode", "Get-STFDeployment", "Get-DSAdminConsoleOperationMode",
                "Set-DSAdminConsoleOperationMode -mode \"MultipleTenant\"",
            }, lines);
        }

        // The flags read back as the module answers them; an unreadable enabled flag counts as enabled, an
        // unreadable side-by-side or multi-tenant flag as false, and the setters pass the flag on.
        [Fact]
        public void FlagsFallBackToTheirDefaultsAndSettersPassThemOn()
        {
            var lines = Run(@"
$f.Runner.Reply['Get-DSAdminConsoleIsEnabled'] = [pscustomobject]@{ AdminConsoleIsEnabled = 'false' }
$f.Runner.Reply['Get-DSIsRalveVanSideBySideDeployment'] = [pscustomobject]@{ IsRalveVanSideBySideDeployment = 'True' }
$f.Runner.Reply['Get-DSIsMultiTenantDeployment'] = [pscustomobject]@{ IsMultiTenantDeployment = $true }
""read $($bl.GetAdminConsoleIsEnabled()) $($bl.GetIsRalveVanSideBySideDeployment()) $($bl.GetIsMultiTenantDeployment())""
$f.Runner.Reply['Get-DSAdminConsoleIsEnabled'] = [pscustomobject]@{ AdminConsoleIsEnabled = 'yes' }
$f.Runner.Reply['Get-DSIsRalveVanSideBySideDeployment'] = [pscustomobject]@{ IsRalveVanSideBySideDeployment = '1' }
$f.Runner.Reply['Get-DSIsMultiTenantDeployment'] = [pscustomobject]@{ Other = 1 }
""bad $($bl.GetAdminConsoleIsEnabled()) $($bl.GetIsRalveVanSideBySideDeployment()) $($bl.GetIsMultiTenantDeployment())""
$bl.SetAdminConsoleIsEnabled($false)
$bl.SetIsRalveVanSideBySideDeployment($true)
$f.Runner.Seen[-2]
$f.Runner.Seen[-1]
");
            Assert.Equal(new[]
            {
                "read False True True", "bad True False False",
                "Set-DSAdminConsoleIsEnabled -isEnabled \"False\"",
                "Set-DSIsRalveVanSideBySideDeployment -isRalveVanSideBySideDeployment \"True\"",
            }, lines);
        }
    }
}
