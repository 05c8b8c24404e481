using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.AccountSelfService
{
    /// <summary>
    /// The admin console resolves the account self service BL from its container and the BL runs its commands
    /// through the runner factory, in pwsh (PSObject lives there only); the runner records each command and
    /// answers it as the account self service script module would.
    /// </summary>
    public class AccountSelfServiceBLTests
    {
        const string Setup = @"
foreach ($n in 'Microsoft.Practices.Unity', 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces',
    'Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension') {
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
[Obrotro.DeliveryServices.Admin.Utils.IoC]::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
[Obrotro.DeliveryServices.Admin.Utils.IoC]::RegisterInstance[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.ICommandRunnerFactory]($f)
$bl = [Obrotro.DeliveryServices.Admin.Utils.IoC]::Resolve[Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.BL.AccountSelfServiceBL]()
$site = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Citrix/Auth' }
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "ass-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // The password options dialogs read DataModel, else GetDataModel: it asks the site's settings, keeps
        // the model, and gives an empty model when the module answers nothing; no site fails before any call.
        [Fact]
        public void GetDataModelReadsTheSiteAndKeepsTheModel()
        {
            var lines = Run(@"
""before $($null -eq $bl.DataModel) $($bl.Name)""
$f.Runner.Reply['Get-DSAccountSelfService'] = [pscustomobject]@{ AllowAlwaysChangePassword = $true }
$m = $bl.GetDataModel($site); ""read $($m.AllowAlwaysChangePassword) $([object]::ReferenceEquals($m, $bl.DataModel))""
$f.Runner.Reply.Clear()
""empty $($bl.GetDataModel($site).AllowAlwaysChangePassword)""
try { $bl.GetDataModel($null) } catch { ""null $($_.Exception.InnerException.ParamName)"" }
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "before True AccountSelfServiceModule",
                "read True True",
                "empty False",
                "null iisSiteDetails",
                "Get-DSAccountSelfService -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Get-DSAccountSelfService -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
            }, lines);
        }

        // Restoring the default method names the module's cmdlet; the policy always sends both options.
        [Fact]
        public void SettersSendTheSiteAndTheFullPolicy()
        {
            var lines = Run(@"
$bl.SetDefaultAccountSelfServiceMethod($site)
$bl.SetAccountSelfServicePolicy($site, $true, $false)
try { $bl.SetAccountSelfServicePolicy($null, $true, $true) } catch { ""null $($_.Exception.InnerException.ParamName)"" }
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "null iisSiteDetails",
                "Set-DSDefaultAccountSelfService -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Set-DSAccountSelfServicePolicy -SiteId \"1\" -VirtualPath \"/Citrix/Auth\" -AllowResetPassword \"True\" -AllowUnlockAccount \"False\"",
            }, lines);
        }
    }
}
