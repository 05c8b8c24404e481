using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.ExplicitCommon
{
    /// <summary>
    /// The explicit extension registers its BL in the console's container, and the BL runs its commands through
    /// the runner factory, in pwsh (PSObject lives there only); the runner records each command and answers it
    /// as the explicit script module would. The dialogs are WPF and the credential wallet action needs the
    /// Windows service manager: neither runs here.
    /// </summary>
    public class ExplicitCommonExtensionTests
    {
        const string Setup = @"
foreach ($n in 'Microsoft.Practices.Unity', 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces',
    'Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
Invoke-Expression @'
using namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
using namespace System.Collections.ObjectModel
using namespace System.Management.Automation
class Runner : ICommandRunner {
    [hashtable]$Reply = @{}
    [System.Collections.Generic.List[string]]$Seen = [System.Collections.Generic.List[string]]::new()
    [object]$Last
    [void] RunCommand([IPowerShellCommand]$command) {
        $this.Seen.Add($command.CommandText + $command.ParametersText); $this.Last = $command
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
$IoC = [Obrotro.DeliveryServices.Admin.Utils.IoC]
$IoC::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
$IoC::RegisterInstance[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.ICommandRunnerFactory]($f)
$ns = 'Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension'
$ext = New-Object ""$ns.ExplicitCommonExtension""
$ext.InitializeExtension()
$bl = $IoC::Resolve[Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL.IExplicitCommonBL]()
$site = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Citrix/Auth' }
$summary = [Obrotro.DeliveryServices.Admin.Authentication.Model.AuthenticationSiteSummary]::new(); $summary.IISSiteDetails = $site
function Action($name) { $a = New-Object ""$ns.Actions.$name""; $a.AuthenticationSiteSummary = $summary; $a.Enabled = $true; $a }
$f.Runner.Reply['Get-DSExplicitCommonDataModel'] = [pscustomobject]@{ Domains = @('alpha', 'beta'); DefaultDomain = 'beta'; ShowDomainField = $true
    AllowUserToChangePassword = 'ExpiredOnly'; PasswordExpiryWarningOption = 'Custom'; PasswordExpiryWarningPeriod = 14 }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "explicit-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // The extension serves the Authentication service and registers one shared BL; with no site the BL keeps an
        // empty model without asking; with a site it reads the module; each new action drops the cached model, and
        // an empty answer leaves none.
        [Fact]
        public void ExtensionSharesOneBLThatReadsTheSite()
        {
            var lines = Run(@"
""$($ext.ServiceName) $($ext.FeatureClassId) $([object]::ReferenceEquals($bl, $IoC::Resolve[Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL.IExplicitCommonBL]())) $($bl.Name)""
$m = $bl.GetExplicitDataModel($null); ""empty $($m.Domains.Count) $($m.PasswordOptions.AllowUserToChangePassword) $([object]::ReferenceEquals($m, $bl.DataModel))""
$null = Action ManageDomains; ""dropped $($null -eq $bl.DataModel)""
$m = $bl.GetExplicitDataModel($site)
""read $($m.Domains -join ',') $($m.DefaultDomain) $($m.ShowDomainField) $($m.PasswordOptions.AllowUserToChangePassword) $($m.PasswordOptions.PasswordExpiryWarningOption) $($m.PasswordOptions.PasswordExpiryWarningPeriod) $($m.IisSiteDetails.VirtualPath) $([object]::ReferenceEquals($m, $bl.DataModel))""
$f.Runner.Reply.Clear()
""none $($null -eq $bl.RefreshExplicitDataModel($site)) $($null -eq $bl.DataModel)""
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "Authentication 1420ef00-af55-48d3-85b9-80f2ba52403c True ExplicitCommonModule",
                "empty 0 Never True",
                "dropped True",
                "read alpha,beta beta True ExpiredOnly Custom 14 /Citrix/Auth True",
                "none True True",
                "Get-DSExplicitCommonDataModel -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Get-DSExplicitCommonDataModel -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
            }, lines);
        }

        // Each action saves only a confirmed change (modified and enabled) from the shared model; the gateway
        // password action changes only the change option and keeps the cached expiry warning; no site fails first.
        [Fact]
        public void ActionsSaveConfirmedChangesFromTheSharedModel()
        {
            var lines = Run(@"
$pw = Action PasswordOptions; $domains = Action ManageDomains; $ag = Action AGPasswordOptions
$m = $bl.RefreshExplicitDataModel($site)
$pw.SaveChanges(); $pw.IsModified = $true; $pw.Enabled = $false; $pw.SaveChanges()
$pw.Enabled = $true; $m.PasswordOptions.AllowUserToChangePassword = 'Always'; $pw.SaveChanges()
$m.Domains.RemoveAt(0); $m.ShowDomainField = $false; $domains.IsModified = $true; $domains.SaveChanges(); ""domains $($f.Runner.Last.Parameters['Domains'] -join ',')""
$ag.IsModified = $true; $ag.SaveChanges()
try { $bl.UpdateDomains($null, $m.Domains, '', $true) } catch { ""null $($_.Exception.InnerException.ParamName)"" }
try { $bl.UpdatePasswordOptions($site, $null) } catch { ""null $($_.Exception.InnerException.ParamName)"" }
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "domains beta",
                "null iisSiteDetails",
                "null authenticationPasswordOptions",
                "Get-DSExplicitCommonDataModel -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Update-DSExplicitCommonPasswordOptions -SiteId \"1\" -VirtualPath \"/Citrix/Auth\" -AllowUserToChangePassword \"Always\" -PasswordExpiryWarningOption \"Custom\" -PasswordExpiryWarningPeriod \"14\"",
                "Update-DSExplicitCommonDomains -SiteId \"1\" -VirtualPath \"/Citrix/Auth\" -Domains \"System.String[]\" -DefaultDomain \"beta\" -ShowDomainField \"False\"",
                "Update-DSExplicitCommonPasswordOptions -SiteId \"1\" -VirtualPath \"/Citrix/Auth\" -AllowUserToChangePassword \"Never\" -PasswordExpiryWarningOption \"Custom\" -PasswordExpiryWarningPeriod \"14\"",
            }, lines);
        }
    }
}
