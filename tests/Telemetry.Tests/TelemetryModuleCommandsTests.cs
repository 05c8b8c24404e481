using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Telemetry.Tests.TelemetryModuleCommands
{
    /// <summary>
    /// Runs the telemetry module's cmdlets in pwsh on the built TelemetryModule.Commands.dll. The checks
    /// here run before the cmdlets reach the registry, the service's pipe or the sign-in service,
    /// which pwsh on Linux lacks.
    /// </summary>
    public class TelemetryModuleCommandsTests : IDisposable
    {
        readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tmc-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(root, true);

        /// <summary>Each output and error record as "ErrorId: message" or the object's text.</summary>
        string Run(string commands)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var configuration = dir.Parent.Name;
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            // The module as its project builds it, next to Telemetry.dll and the stand-ins it needs.
            var built = Path.Combine(dir.FullName, "100_TelemetryModuleCommands", "bin", configuration, "net48");
            File.WriteAllText(Path.Combine(root, "run.ps1"),
                "Import-Module '" + Path.Combine(built, "TelemetryModule.Commands.dll") + "'\n& {\n" + commands + "\n} 2>&1 | ForEach-Object { " +
                "if ($_ -is [System.Management.Automation.ErrorRecord]) { $_.FullyQualifiedErrorId.Split(',')[0] + ': ' + $_ } else { \"$_\" } }\n");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -File \"" + Path.Combine(root, "run.ps1") + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true, WorkingDirectory = root };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.True(error.Result == "", error.Result);
                return output;
            }
        }

        [Fact]
        public void EnableCallHomeRejectsABadCollectBeforeTalkingToTheService()
        {
            var output = Run(
                "Enable-ObrotroCallHome -UploadToken tok -AcceptUploadWarning -Collect '{bad'\n" +
                "Enable-ObrotroCallHome -UploadToken tok -AcceptUploadWarning -Collect '{\"sfb\":{\"enabled\":true,\"account\":\"a\",\"accounts\":[\"b\"]}}'");
            Assert.Equal(new[] { "BadCollect: The Collect parameter is not in a valid format",
                                 "BadCollect: In sfb parameters, account and accounts can't coexist!" },
                output.Trim().Split('\n'));
        }

        [Fact]
        public void EnableTraceRefusesListenThatIsNoJson()
        {
            Assert.Equal("BadListen: The Listen parameter is not in a valid format", Run("Enable-ObrotroTrace -Listen '{bad'").Trim());
        }

        [Fact]
        public void TokensValidUntilAPastTimeAreRefusedBeforeAnyRequest()
        {
            // The grant token cmdlet would otherwise sign in with the credential first.
            var output = Run(
                "$past = (Get-Date).AddMinutes(-1)\n" +
                "New-ObrotroCallHomeUploadToken -UploadGrantToken grant -ValidUntil $past\n" +
                "$cred = New-Object PSCredential('user', (ConvertTo-SecureString 'pw' -AsPlainText -Force))\n" +
                "New-ObrotroCallHomeUploadGrantToken -Credential $cred -ValidUntil $past");
            var lines = output.Trim().Split('\n');
            Assert.Equal(2, lines.Length);
            Assert.All(lines, l => Assert.Contains("ValidUntil", l));
        }

        [Fact]
        public void SendBundleNeedsAnExistingFile()
        {
            // A directory is not a bundle, and nothing is uploaded.
            var output = Run("Send-ObrotroCallHomeBundle -UploadToken tok -Path '" + root + "' -Confirm:$false");
            Assert.EndsWith(": Could not find the file " + root, output.Trim());
        }
    }
}
