using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Framework.Tests.ProtocolTransitionServiceInstaller
{
    /// <summary>Runs the protocol transition service cmdlets in pwsh on the built module.</summary>
    public class ProtocolTransitionServiceInstallerTests
    {
        // Returns what pwsh writes to its output and error streams.
        static (string output, string error) Run(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(built, "Obrotro.DeliveryServices.ProtocolTransitionService.Installer.dll");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + module + "'; " + commands + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                return (output, error.Result);
            }
        }

        [Fact]
        public void AddWithWhatIfStopsBeforeTheRegistry()
        {
            var folder = Path.Combine(Path.GetTempPath(), "pts-" + Guid.NewGuid().ToString("N"));
            var (output, error) = Run("Add-DSProtocolTransitionService '" + folder + "' -EventSource PTS -StartService -WhatIf");
            Assert.Equal("", error);
            Assert.Contains("What if: Performing the operation \"Add-DSProtocolTransitionService\" on target \"" + folder + "\"", output);
            Assert.False(Directory.Exists(folder));
        }

        // Linux has no registry, so the framework controller that Remove searches can't be found:
        // the cmdlet stops there with an error and deletes nothing.
        [Fact]
        public void RemoveLooksUpTheFrameworkInTheRegistry()
        {
            var (output, error) = Run("try { Remove-DSProtocolTransitionService -Confirm:$false; 'removed' } catch { $_.Exception.ToString() }");
            Assert.Equal("", error);
            Assert.DoesNotContain("removed", output);
            Assert.Contains("DSRegistry.GetRegistry", output);
            Assert.Contains("RemoveDSProtocolTransitionService.ProcessRecord", output);
        }
    }
}
