using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.PowerShellRunnerInterfaces
{
    /// <summary>
    /// PSObject lives in pwsh only, so each test imports the built library there and prints what it reads.
    /// </summary>
    public class PowerShellRunnerInterfacesTests
    {
        const string Dll = "Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.dll";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "ri-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(file, script);
            try
            {
                var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                    "-NoProfile -NonInteractive -Command \"Import-Module '" + Path.Combine(built, Dll) + "'; . '" + file + "'\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
                using (var pwsh = Process.Start(start))
                {
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
                    return output.TrimEnd().Split('\n');
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        // A module registers with its factory, finds its file, and runs commands through the factory's runner.
        [Fact]
        public void ModuleRunsCommandsThroughTheFactoryRunner()
        {
            var lines = Run(@"Invoke-Expression @'
using namespace Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces
using namespace System.Collections.ObjectModel
using namespace System.Management.Automation
class Runner : ICommandRunner {
    [object[]]$Reply
    [System.Collections.Generic.List[string]]$Seen = [System.Collections.Generic.List[string]]::new()
    [void] RunCommand([IPowerShellCommand]$command) {
        $this.Seen.Add($command.CommandText + $command.ParametersText)
        $results = [Collection[PSObject]]::new()
        foreach ($r in $this.Reply) { $results.Add($r) }
        $command.SetResult($results)
    }
}
class Factory : ICommandRunnerFactory {
    [string]$Folder
    [bool]$IsUsableProcessExecutionPolicy
    [bool]$CanVerifySigningBlock
    [Runner]$Runner = [Runner]::new()
    [System.Collections.Generic.List[object]]$Modules = [System.Collections.Generic.List[object]]::new()
    [bool] CheckPowerShellUsability() { return $true }
    [bool] CheckPowerShellUsability([string]$psPath) { return $true }
    [ICommandRunner] Create() { return $this.Runner }
    [ICommandRunner] Create([bool]$forceNewRunspace) { return $this.Runner }
    [void] RegisterModule([IPowerShellModuleProvider]$module) { $this.Modules.Add($module) }
    [void] RegisterSnapin([string]$snapinName) {}
    [void] Dispose() {}
}
class Module : PowerShellModule {
    Module([ICommandRunnerFactory]$factory) : base($factory) { $this.ModuleFile = 'Test.psm1' }
}
'@
$f = [Factory]::new()
$m = [Module]::new($f)
""registered $($f.Modules.Count) $([object]::ReferenceEquals($f.Modules[0], $m))""
$m.GetModulePath()
$f.Folder = '/opt/modules'
$m.GetModulePath()
$f.Runner.Reply = @([pscustomobject]@{ Value = 1 }, [pscustomobject]@{ Value = 2 })
$p = [System.Collections.Generic.Dictionary[string,object]]::new(); $p['Name'] = 'abc'; $p['Empty'] = $null
""results $($m.RunCommand('Get-Thing', $p).Count) $($m.RunCommandSingleResult('Get-One', $p).Value)""
$f.Runner.Reply = @($null, [pscustomobject]@{ Value = 3 })
""first null $($null -eq $m.RunCommand('Get-None', $p))""
$f.Runner.Reply = @()
""empty $($null -eq $m.RunCommandSingleResult('Get-None', $p))""
$m.RunCommand([PowerShellCommandNoResultBase]::new('Set-Thing', $p))
$f.Runner.Seen
");
            Assert.Equal(new[]
            {
                "registered 1 True",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Test.psm1"),
                "/opt/modules/Test.psm1",
                "results 2 1",
                "first null True",
                "empty True",
                "Get-Thing -Name \"abc\" -Empty \"\"",
                "Get-One -Name \"abc\" -Empty \"\"",
                "Get-None -Name \"abc\" -Empty \"\"",
                "Get-None -Name \"abc\" -Empty \"\"",
                "Set-Thing -Name \"abc\" -Empty \"\"",
            }, lines);
        }

        // Missing members, null values, wrapped values and bad conversions each follow their own rule.
        [Fact]
        public void MemberReadersApplyDefaultsUnwrapAndFailAsDocumented()
        {
            var lines = Run(@"$x = [Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellObjectExtensions]
$u = [Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellObjectUtils]
$rsa = [System.Security.Cryptography.RSA]::Create(2048)
$cert = [System.Security.Cryptography.X509Certificates.CertificateRequest]::new('CN=test', $rsa, 'SHA256', [System.Security.Cryptography.RSASignaturePadding]::Pkcs1).CreateSelfSigned([datetimeoffset]::Now, [datetimeoffset]::Now.AddDays(1))
$o = [pscustomobject]@{ N = '42'; Big = 5000000000; B = 'True'; Empty = $null; Arr = [object[]]@('a', 'b'); List = [System.Collections.Generic.List[string]]@('c'); Day = 'Friday'; Num = '2'; Cert = $cert }
$o | Add-Member -NotePropertyName Wrapped -NotePropertyValue ([psobject]$cert)
""int $($u::GetInt($o, 'N')) $($u::GetInt($o, 'Missing')) $($u::GetInt($o, 'Empty')) $($x::GetLongValue($o, 'Big')) $($u::GetLong($o, 'Missing'))""
""bool $($x::GetBoolValue($o, 'B')) $($u::GetBool($o, 'Missing', $true))""
""string $($null -eq $x::GetStringValue($o, 'Missing')) $($x::GetStringValue($o, 'Empty') -eq '') $($null -eq $x::GetStringValue($null, 'N'))""
""contains $($x::ContainsMember($o, 'Empty')) $($x::ContainsMember($o, 'Missing'))""
""values $(($x::GetValues[string]($o, 'Arr')) -join ',') $(@($x::GetValues[string]($o, 'List')).Count)""
""enum $($x::GetEnumValue[System.DayOfWeek]($o, 'Day')) $($x::GetEnumValue[System.DayOfWeek]($o, 'Num'))""
""cert $($x::GetCertificateValue($o, 'Cert').Subject) $($x::GetCertificateValue($o, 'Wrapped').Subject) $($null -eq $x::GetCertificateValue($o, 'N'))""
""typed $($null -eq $x::GetValue[System.Collections.Generic.List[string]]($o, 'N'))""
""parser $($x::GetValue[string]($o, 'Wrapped', [Func[psobject,string]]{ param($p) $p.Subject })) $($x::GetValue[string]($o, 'N', [Func[psobject,string]]{ param($p) $null -eq $p }))""
try { $x::GetBoolValue($o, 'Missing') } catch { ""throws $($_.Exception.InnerException.GetType().Name)"" }
try { $x::GetEnumValue[System.DayOfWeek]($o, 'Missing') } catch { ""throws $($_.Exception.InnerException.GetType().Name)"" }
try { $x::GetIntValue($o, 'Big') } catch { ""throws $($_.Exception.InnerException.GetType().Name)"" }
");
            Assert.Equal(new[]
            {
                "int 42 -2147483648 0 5000000000 -9223372036854775808",
                "bool True True",
                "string True True True",
                "contains True False",
                "values a,b 0",
                "enum Friday Tuesday",
                "cert CN=test CN=test True",
                "typed True",
                "parser CN=test True",
                "throws NullReferenceException",
                "throws ArgumentNullException",
                "throws OverflowException",
            }, lines);
        }
    }
}
