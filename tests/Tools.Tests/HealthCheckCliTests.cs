using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tools.Tests.HealthCheckCLI
{
    /// <summary>
    /// HealthCheckCLI.exe through its Main. Main ends the process itself, so each test runs a copy
    /// of the exe in a folder of its own (its .exe.config is where the CEIP toggle is kept), with
    /// the built assemblies found through MONO_PATH.
    /// </summary>
    public class HealthCheckCliTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "hcc-" + Guid.NewGuid().ToString("N"));

        public HealthCheckCliTests() => Directory.CreateDirectory(root);

        public void Dispose() => Directory.Delete(root, true);

        (int code, string output) Run(params string[] args)
        {
            var exe = Path.Combine(root, "HealthCheckCLI.exe");
            if (!File.Exists(exe))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HealthCheckCLI.exe"), exe);
            var onMono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? "\"" + exe + "\" " : "") + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = root,
            };
            info.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(info))
            {
                var output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), "the CLI did not exit");
                return (p.ExitCode, output.Replace("\r", ""));
            }
        }

        [Theory]
        [InlineData("-Help")]
        [InlineData("stray")]
        public void ShowsHelpWithTheExitCodes(string arg)
        {
            var (code, output) = Run(arg);
            Assert.Equal(0, code);
            Assert.StartsWith("Usage:\nHealthCheckCLI.exe -MachineFQDN <FQDN>", output);
            Assert.Contains("1 - The checks ran and found issues.\n2 - The tool failed to run the checks.", output);
        }

        [Theory]
        [InlineData("Unknown parameter -bogus.", "-Bogus", "x")]
        [InlineData("The value of -MachineType must be", "-MachineFQDN", "host.domain.local", "-MachineType", "bogus")]
        [InlineData("The parameter -MachineFQDN is required.", "-ReportName", "r", "-DisableCeip")]
        public void RefusesBadParametersAsAToolError(string message, params string[] args)
        {
            var (code, output) = Run(args);
            Assert.Equal(2, code);
            Assert.Contains(message, output);
        }

        [Fact]
        public void RunsTheChecksOnceForEachMachine()
        {
            // The check scripts run in Windows PowerShell, which is not here: each machine's run
            // fails, and the failures come back as a tool error.
            var (code, output) = Run("-MachineFQDN", "a.domain.local,A.domain.local,,b.domain.local", "-DisableCeip");
            Assert.Equal(2, code);
            Assert.StartsWith("Starting the health check...\n", output);
            Assert.Equal(2, output.Split(new[] { "failed on" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("failed on a.domain.local", output);
            Assert.Contains("failed on b.domain.local", output);
        }

        [Fact]
        public void DisableCeipAloneStoresTheInverseToggle()
        {
            Assert.Equal(0, Run("-DisableCeip", "1").code);
            var config = File.ReadAllText(Path.Combine(root, "HealthCheckCLI.exe.config"));
            Assert.Contains("<add key=\"EnableScoutTelemetry\" value=\"false\" />", config);

            Assert.Equal(0, Run("-DisableCeip", "0").code);
            config = File.ReadAllText(Path.Combine(root, "HealthCheckCLI.exe.config"));
            Assert.Contains("<add key=\"EnableScoutTelemetry\" value=\"true\" />", config);
        }
    }
}
