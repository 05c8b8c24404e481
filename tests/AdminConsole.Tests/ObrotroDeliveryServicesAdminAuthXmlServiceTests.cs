using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.XmlServicePasswordValidation
{
    /// <summary>
    /// The console extension registers the XML service validation BL; the factory's validator and the BL run their
    /// commands through the runner factory, in pwsh (PSObject lives there only); the runner records each command
    /// and answers it as the farms and validation script modules would.
    /// </summary>
    public class XmlServicePasswordValidationTests
    {
        const string Setup = @"
foreach ($n in 'Microsoft.Practices.Unity', 'Microsoft.Practices.Composite', 'Obrotro.DeliveryServices.Admin.Utils', 'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces',
    'Obrotro.DeliveryServices.Admin.Stores.Model', 'Obrotro.DeliveryServices.Admin.Wing.Model', 'Obrotro.DeliveryServices.Admin.Wing.PowerShell', 'Obrotro.DeliveryServices.Admin.SnapIn.Interfaces',
    'Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension', 'Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService') {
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
$IoC = [Obrotro.DeliveryServices.Admin.Utils.IoC]
$IoC::SetContainer([Microsoft.Practices.Unity.UnityContainer]::new())
$IoC::RegisterInstance[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.ICommandRunnerFactory]($f)
$IoC::RegisterInstance[Microsoft.Practices.Composite.Events.IEventAggregator]([Microsoft.Practices.Composite.Events.EventAggregator]::new())
$IoC::RegisterType[Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.IPowerShellModuleProvider, Obrotro.DeliveryServices.Admin.Wing.PowerShell.FarmsPowerShellModule]('FarmsModule')
[Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.XmlServiceConsoleExtension]::new().InitializeExtension()
$site = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Citrix/Auth' }
$store = [Obrotro.DeliveryServices.Admin.Stores.Model.StoreSiteSummary]::new()
$store.IISSiteDetails = [Obrotro.DeliveryServices.Admin.Utils.IIS.IISSiteDetails]@{ Id = 1; VirtualPath = '/Citrix/Store' }
$v = [Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.PasswordValidationMethod.XmlServicePasswordValidationFactory]::new().Create($site, [Obrotro.DeliveryServices.Admin.Stores.Model.StoreSiteSummary[]]@($store))
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "xml-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // Without farms the validator is invalid; the BL reads the site's default farm set (a new "Default" one when
        // the module has none); saving sets the method on the site and on each store, and writes no farms unless
        // the dialog changed them.
        [Fact]
        public void ValidatorNeedsFarmsAndSavesTheSiteAndItsStores()
        {
            var lines = Run(@"
$reason = $null
""$($v.IsValid([ref]$reason)) $reason""
$bl = $IoC::Resolve[Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.PasswordValidationMethod.XmlServicePasswordValidationBL]()
$d = $bl.UpdateDefaultFarmset($site); ""new $($d.Name) $($d.FarmsetSettings.ServerCommunicationAttempts) $($d.Farms.Count)""
$f.Runner.Reply['Get-DSFarmSets'] = [pscustomobject]@{ Farmsets = @([pscustomobject]@{ Name = 'Default'; Farms = @([pscustomobject]@{ FarmName = 'F1'; Servers = @('ddc1'); ServicePort = 80; SslRelayPort = 443; TransportType = 'HTTP'; FarmType = 'XenApp'; LoadBalance = $true; AllFailedBypassDuration = 0; BypassDuration = 0; MaxFailedServersPerRequest = 0; TicketTimeToLive = 0 }) }) }
""read $($bl.UpdateDefaultFarmset($site).Farms[0].FarmName) $($v.IsValid([ref]$reason))""
$v.SaveChanges()
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "False No Delivery Controllers are configured for password validation.",
                "new Default 2 0",
                "read F1 True",
                "Get-DSFarmSets -SiteId \"1\" -ResourcesVirtualPath \"/Citrix/Auth\"",
                "Get-DSFarmSets -SiteId \"1\" -ResourcesVirtualPath \"/Citrix/Auth\"",
                "Set-DSXmlServiceAuthentication -SiteId \"1\" -VirtualPath \"/Citrix/Auth\"",
                "Set-DSXmlServiceAuthentication -SiteId \"1\" -VirtualPath \"/Citrix/Store\"",
            }, lines);
        }
    }
}
