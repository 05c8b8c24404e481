using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AdminConsole.Tests.RoamingModel
{
    /// <summary>
    /// The roaming business layer runs its commands through a runner factory in pwsh (PSObject lives there
    /// only); the runner records each command and answers it as the script module would.
    /// </summary>
    public class RoamingBLTests
    {
        const string Setup = @"$b = [AppDomain]::CurrentDomain.BaseDirectory
foreach ($n in 'Microsoft.Practices.Unity', 'Obrotro.DeliveryServices.CoreUtilities', 'Obrotro.StoreFront.Model', 'Obrotro.DeliveryServices.Admin.Utils',
    'Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces', 'Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces',
    'Obrotro.DeliveryServices.RoamingRecords.Configuration', 'Obrotro.DeliveryServices.Admin.RoamingModel') {
    Add-Type -Path (Join-Path $env:BUILT ($n + '.dll')) }
Invoke-Expression @'
using namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
using namespace System.Collections.ObjectModel
using namespace System.Management.Automation
class Runner : ICommandRunner {
    [hashtable]$Reply = @{}
    [System.Collections.Generic.List[string]]$Seen = [System.Collections.Generic.List[string]]::new()
    [void] RunCommand([IPowerShellCommand]$command) {
        $line = $command.CommandText
        foreach ($k in $command.Parameters.Keys) { $line += ' -' + $k + ' ' + ($command.Parameters[$k] -join ',') }
        $this.Seen.Add($line)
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
$ns = 'Obrotro.DeliveryServices.Admin.RoamingModel'
$bl = New-Object ""$ns.Powershell.RoamingBL"" $f
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "ro-" + Guid.NewGuid().ToString("N") + ".ps1");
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

        // An account already in the global list is updated alone; a new one is written back with the whole
        // list. A new service is added, then updated with the same settings.
        [Fact]
        public void AccountsAndServicesGoToTheScriptCommands()
        {
            var lines = Run(@"
$f.Runner.Reply['Get-DSGlobalAccounts'] = [pscustomobject]@{ Accounts = @([pscustomobject]@{ Id = 'a1'; Name = 'Store'; Description = ''; Published = $true
    UpdaterType = 'None'; RemoteAccessType = 'FullVPN'; Metadata = [pscustomobject]@{ Plugins = @('p1'); TrustSettings = @(); SimpleProperties = @() }
    AnnotatedServices = @([pscustomobject]@{ ServiceRef = 's1'; Metadata = $null }) }) }
$bl.AddOrUpdateAccount((New-Object ""$ns.DTO.AccountDto"" -Property @{ Id = 'a1' }))
$bl.AddOrUpdateAccount((New-Object ""$ns.DTO.AccountDto"" -Property @{ Id = 'a2' }))
$s = New-Object ""$ns.DTO.ServiceDTO"" -Property @{ ID = 's2'; ServiceRef = 'r2'; Name = 'VPN'; Address = 'https://vpn.example.com'; ServiceType = 'VPN' }
$bl.AddService($s)
foreach ($c in $f.Runner.Seen) { $c -replace 'Obrotro[\w.]*AccountDto', '(account)' -replace 'Obrotro[\w.]*ServiceDTO', '(service)' }
");
            Assert.Equal(new[]
            {
                "Get-DSGlobalAccounts",
                "Update-DSGlobalAccount -Account (account)",
                "Get-DSGlobalAccounts",
                "Set-DSGlobalAccounts -Accounts (account),(account)",
                "Add-DSGlobalService -ServiceRef r2 -ServiceId s2 -ServiceDescription  -ServiceName VPN -ServiceAddress https://vpn.example.com -ServiceType VPN",
                "Update-DSGlobalService -Service (service)",
            }, lines);
        }
        }

    /// <summary>
    /// A gateway read from the roaming records becomes the console's editable gateway (WPF view-model base: runs under Mono).
    /// </summary>
    public class ExtendedGatewayTests
    {
        // The callback URL carries the authentication service's path once and its root is shown without it;
        // a 10.0.69.4 gateway with no logon type gets Domain and loses the smart card fallback, a 5.x one is left
        // to the gateway; a gateway that stores use reads as in use.
        [Fact]
        public void GatewayBecomesEditableWithItsLogonRules()
        {
            var gateway = new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.GatewayDTO
            {
                Logon = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.LogonType.None,
                SmartCardFallback = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.LogonType.Domain,
                CallbackURL = "https://cb.example.com/",
                SecureTicketAuthorityURLs = new System.Collections.Generic.List<Obrotro.DeliveryServices.Admin.RoamingModel.DTO.SecureTicketAuthority>(),
                ServicesUsingGateway = new System.Collections.Generic.Dictionary<string, string> { { "s1", "Store" } },
            };
            Assert.Equal("https://cb.example.com/ObneZoService/AuthService.asmx", gateway.CallbackURL);
            var edited = new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ExtendedGatewayDTO(gateway);
            Assert.Equal(new object[] { "https://cb.example.com", "Yes", Obrotro.DeliveryServices.Admin.RoamingModel.DTO.LogonType.Domain, Obrotro.DeliveryServices.Admin.RoamingModel.DTO.LogonType.None },
                new object[] { edited.CallbackURLRoot, edited.IsInUseText, edited.Logon, edited.SmartCardFallback });
            gateway.AccessGatewayVersion = Obrotro.DeliveryServices.Admin.RoamingModel.DTO.AccessGatewayVersion.Version5x;
            Assert.Equal(Obrotro.DeliveryServices.Admin.RoamingModel.DTO.LogonType.GatewayKnows, new Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ExtendedGatewayDTO(gateway).Logon);
        }
    }
}
