using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.PowerShellCommandRunner
{
    /// <summary>
    /// The runner needs the PowerShell engine, which lives in pwsh only, so each test imports the built
    /// library there, runs a command object through the factory's runner and prints what came back.
    /// </summary>
    public class PowerShellCommandRunnerTests
    {
        // A command object as the library's callers write them: it keeps the results the runner hands it.
        const string Command = @"Import-Module '{0}'
Invoke-Expression 'class Cmd : Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellCommandWithResultsBase {{ [object] $Out; Cmd($t) {{ $this.CommandText = $t }} [void] ExtractResults([System.Collections.ObjectModel.Collection[psobject]] $r) {{ $this.Out = $r }} }}'
function Show($e) {{ while ($e) {{ $e.GetType().Name + ': ' + ($e.Message -split ""`n"")[0]; $e = $e.InnerException }} }}
$factory = [Obrotro.DeliveryServices.PowerShell.Command.Runner.CommandRunnerFactory]::new()
";

        static string[] Run(string script)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var file = Path.Combine(Path.GetTempPath(), "cr-" + Guid.NewGuid().ToString("N") + ".ps1");
            File.WriteAllText(file, string.Format(Command, Path.Combine(built, "Obrotro.DeliveryServices.PowerShell.Command.Runner.dll")) + script);
            try
            {
                var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -File \"" + file + "\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
                using (var pwsh = Process.Start(start))
                {
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.True(pwsh.ExitCode == 0 && error.Result == "", error.Result);
                    return output.TrimEnd().Replace("\r", "").Split('\n');
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RunnerRunsTheCommandWithItsParametersAndHandsOnTheResults()
        {
            var lines = Run(@"$c = [Cmd]::new('Get-Date'); $c.Parameters['Year'] = 2001; $c.Parameters['Month'] = 2; $c.Parameters['Day'] = 3
$factory.Create().RunCommand($c); $c.Out[0].ToString('yyyy-MM-dd')");
            Assert.Equal(new[] { "2001-02-03" }, lines);
        }

        // A written error and an unknown command both come back as PowerShellExecutionException.
        [Fact]
        public void FailedCommandsBecomeExecutionExceptions()
        {
            var lines = Run(@"$runner = $factory.Create()
$c = [Cmd]::new('Write-Error'); $c.Parameters['Message'] = 'boom'
try { $runner.RunCommand($c) } catch { Show $_.Exception.InnerException }
try { $runner.RunCommand([Cmd]::new('Get-Nothing')) } catch { Show $_.Exception.InnerException }");
            Assert.Equal(new[]
            {
                "PowerShellExecutionException: An error occurred while running a PowerShell command.",
                "Exception: boom",
                "PowerShellExecutionException: An error occurred running the command 'Get-Nothing'.",
                "CommandNotFoundException: The term 'Get-Nothing' is not recognized as a name of a cmdlet, function, script file, or executable program.",
            }, lines);
        }

        // A snap-in that can't be added (pwsh 7 has no snap-ins), and a module whose signature can't be
        // verified (pwsh on Linux has no Authenticode), each stop Create before a runner is handed out.
        [Fact]
        public void CreateRefusesUnloadableSnapinsAndUnverifiableModules()
        {
            Assert.Equal(new[]
            {
                "PowerShellModuleException: Failed to add the required PowerShell snap-in 'Obrotro.Missing'.",
                "InvalidOperationException: The term 'Add-PSSnapin' is not recognized as a name of a cmdlet, function, script file, or executable program.",
            },
                Run(@"$factory.RegisterSnapin('Obrotro.Missing')
try { $factory.Create() } catch { Show $_.Exception.InnerException }"));
            Assert.Equal(new[] { "False", "PowerShellExecutionException: Failed to set the PowerShell execution policy for this process." },
                Run(@"Invoke-Expression 'class M : Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.PowerShellModule { M($f, $file) : base($f) { $this.ModuleFile = $file } }'
$module = New-Item -ItemType File -Force -Path (Join-Path ([IO.Path]::GetTempPath()) 'cr-module.ps1')
$null = [M]::new($factory, $module.FullName)
try { $factory.Create() } catch { $factory.CanVerifySigningBlock; Show $_.Exception.InnerException }
Remove-Item $module"));
        }
    }
}
