using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;
using Actions = CustomActions.CustomActions;

namespace Tools.Tests.CustomActions
{
    static class Install
    {
        /// <summary>Starts an action through its entry, as the installer does, and gives back its log.</summary>
        public static string Run(Func<Session, ActionResult> action)
        {
            var log = new StringWriter();
            Assert.Equal(ActionResult.Success, action(new Session(log)));
            return log.ToString();
        }
    }

    /// <summary>
    /// The registry actions, each run in an AppDomain of its own whose HKLM (Mono keeps it in files)
    /// lies in a temporary folder, so that the machine's registry is not touched.
    /// </summary>
    public class RegistryActionsTests : IDisposable
    {
        const string Obrotro = @"Software\Obrotro";
        readonly string root = Path.Combine(Path.GetTempPath(), "ca-" + Guid.NewGuid().ToString("N"));
        readonly AppDomain domain;
        readonly Machine machine;

        public RegistryActionsTests()
        {
            domain = AppDomain.CreateDomain(root, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            machine = (Machine)domain.CreateInstanceAndUnwrap(typeof(Machine).Assembly.FullName, typeof(Machine).FullName);
            machine.UseRegistryIn(root);
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        [Fact]
        public void RemoveVoidInstallRefCountDropsOnlyEmptyProductCounts()
        {
            Assert.Equal("", machine.Run(Actions.RemoveVoidInstallRefCount));

            const string key = Obrotro + @"\Telemetry\Install";
            machine.Set(key, "Obrotro Receiver StoreFront", "");
            machine.Set(key, "Obrotro Desktop Delivery Controller", "1");
            machine.Set(key, "Obrotro Virtual Desktop Agent", 0);
            machine.Set(key, "Other Product", "");
            Assert.True(Directory.Exists(Path.Combine(root, "LocalMachine")));

            Assert.Equal("", machine.Run(Actions.RemoveVoidInstallRefCount));
            Assert.Equal(new[] { "Obrotro Desktop Delivery Controller", "Obrotro Virtual Desktop Agent", "Other Product" },
                machine.ValueNames(key).OrderBy(n => n));
        }

        [Fact]
        public void LogInstallationTimeWritesUtcTimeOnlyUnderAnExistingCeipKey()
        {
            Assert.Equal("", machine.Run(Actions.LogInstallationTime));
            Assert.Null(machine.ValueNames(Obrotro + @"\Telemetry\Ceip"));

            machine.Set(Obrotro + @"\Telemetry\Ceip", null, null);
            var before = DateTime.UtcNow.AddSeconds(-1);
            Assert.Equal("", machine.Run(Actions.LogInstallationTime));
            var written = (string)machine.Get(Obrotro + @"\Telemetry\Ceip", "InstallationTime");
            Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\dZ$", written);
            var time = DateTime.Parse(written, null, System.Globalization.DateTimeStyles.AdjustToUniversal);
            Assert.InRange(time, before, DateTime.UtcNow);
        }

        [Fact]
        public void RemoveTelemetryRegistryDeletesTheTelemetryKeysAndLeavesTheRest()
        {
            machine.Set(Obrotro + @"\Install\TelemetryService\Sub", "v", "1");
            machine.Set(Obrotro + @"\Install\StoreFront", "v", "1");
            machine.Set(Obrotro + @"\Telemetry\Ceip", "v", "1");
            machine.Set(Obrotro + @"\VdaCEIP", "v", "1");
            machine.Set(Obrotro + @"\Keep", "v", "1");

            Assert.Equal("", machine.Run(Actions.RemoveTelemetryRegistry));
            Assert.Equal(new[] { "install", "keep" }, machine.SubKeys(Obrotro).OrderBy(n => n));
            Assert.Equal(new[] { "storefront" }, machine.SubKeys(Obrotro + @"\Install"));
        }

        [Fact]
        public void RemoveTelemetryRegistryLogsEachStepThatFailsAndGoesOn()
        {
            machine.Set(Obrotro + @"\Telemetry", "v", "1");
            machine.Set(Obrotro + @"\VdaCEIP\Sub", "v", "1");

            var log = machine.Run(Actions.RemoveTelemetryRegistry);
            Assert.Contains("Exception RemoveTelemetryRegistry for Install:", log);
            Assert.Contains("Exception RemoveTelemetryRegistry for VdaCEIP:", log);
            Assert.DoesNotContain("for Telemetry:", log);
            Assert.Equal(new[] { "vdaceip" }, machine.SubKeys(Obrotro));
        }

        /// <summary>The side of the test that lives in the action's AppDomain.</summary>
        public sealed class Machine : MarshalByRefObject
        {
            static RegistryKey Hklm => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            /// <summary>Mono reads MONO_REGISTRY_PATH once an AppDomain first opens a key; it is put back at once.</summary>
            public void UseRegistryIn(string folder)
            {
                var previous = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
                try { Hklm.OpenSubKey("Software")?.Close(); }
                finally { Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", previous); }
            }

            public string Run(Func<Session, ActionResult> action) => Install.Run(action);

            public void Set(string key, string name, object value)
            {
                using (var k = Hklm.CreateSubKey(key))
                    if (name != null) k.SetValue(name, value);
            }

            public object Get(string key, string name)
            {
                using (var k = Hklm.OpenSubKey(key)) return k?.GetValue(name);
            }

            public string[] ValueNames(string key)
            {
                using (var k = Hklm.OpenSubKey(key)) return k?.GetValueNames();
            }

            /// <summary>Lower-cased, as Mono keeps them.</summary>
            public string[] SubKeys(string key)
            {
                using (var k = Hklm.OpenSubKey(key)) return k?.GetSubKeyNames().Select(n => n.ToLowerInvariant()).ToArray();
            }
        }
    }

    /// <summary>The actions that need Windows (local groups, folder rights, services, a domain) fail quietly here, as on a machine without them.</summary>
    public class WindowsActionsTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "ca-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("programfiles", null);
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }

        [Fact]
        public void ConfigureUserNeverFailsTheInstall()
        {
            Assert.Equal("ConfigureUser starting..." + Environment.NewLine, Install.Run(Actions.ConfigureUser));
        }

        [Fact]
        public void RemoveUserNeverFailsTheInstall()
        {
            Assert.Equal("RemoveUser starting..." + Environment.NewLine, Install.Run(Actions.RemoveUser));
        }

        [Fact]
        public void DetectOsStatusLogsServicesDomainRetriesAndTheInstalledVersion()
        {
            // The telemetry service's file, where %programfiles% points here.
            Environment.SetEnvironmentVariable("programfiles", Path.Combine(root, "pf"));
            var exe = Environment.ExpandEnvironmentVariables(@"%programfiles%\Obrotro\Telemetry Service\TelemetryService.exe");
            var source = typeof(FactAttribute).Assembly.Location;
            Directory.CreateDirectory(Path.GetDirectoryName(exe));
            File.Copy(source, exe);

            var log = Install.Run(Actions.DetectOsStatus).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            Assert.StartsWith("Get services failed - Exception:", log[0]);
            Assert.Equal(new[] { 1, 2, 4, 8, 16 }.Select(s => $"The machine is not ready, waiting {s} seconds to verifying again."), log.Skip(1).Take(5));
            Assert.Equal($"Telemetry version is: {FileVersionInfo.GetVersionInfo(source).FileVersion}.", log.Last());
            Assert.Equal(7, log.Length);
        }
    }
}
