using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Windows.Installer;
using Obrotro.DeliveryServices.Windows.Installer.Interfaces;
using Xunit;

namespace Install.Tests.WindowsInstaller
{
    /// <summary>
    /// The Windows installer implementation as the deployment steps get it: created by
    /// WindowsInstallerFactory from the platform registry settings, in an AppDomain of its own whose
    /// HKLM (Mono keeps it in files) lies in a temporary folder. Packages are built with msibuild
    /// (msitools).
    /// </summary>
    public class WindowsInstallerTests : IDisposable
    {
        const string Upgrade = "{0A1B2C3D-0000-4000-8000-000000000001}";
        readonly string root = Path.Combine(Path.GetTempPath(), "wi-" + Guid.NewGuid().ToString("N"));
        readonly AppDomain domain;
        readonly Machine machine;

        public WindowsInstallerTests()
        {
            Directory.CreateDirectory(root);
            domain = AppDomain.CreateDomain(root, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            machine = (Machine)domain.CreateInstanceAndUnwrap(typeof(Machine).Assembly.FullName, typeof(Machine).FullName);
            machine.UseRegistryIn(root);
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            Directory.Delete(root, true);
        }

        /// <summary>Builds a package whose Property table holds the given name/value pairs.</summary>
        string Msi(params string[] properties)
        {
            var idt = Path.Combine(root, "Property.idt");
            var lines = new[] { "Property\tValue", "s72\tl0", "Property\tProperty" }
                .Concat(Enumerable.Range(0, properties.Length / 2).Select(i => properties[2 * i] + "\t" + properties[2 * i + 1]));
            File.WriteAllText(idt, string.Join("\r\n", lines) + "\r\n");
            var msi = Path.Combine(root, Guid.NewGuid().ToString("N") + ".msi");
            using (var p = Process.Start(new ProcessStartInfo("msibuild", $"\"{msi}\" -i \"{idt}\"") { UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
            return msi;
        }

        [Fact]
        public void FactoryCreatesTheImplementationThatReadsThePackagesCodesAndVersion()
        {
            var msi = Msi("Manufacturer", "M", "ProductCode", "{11111111-2222-4333-8444-555555555555}",
                          "UpgradeCode", Upgrade, "ProductVersion", "3.14.2");

            Assert.Equal(new[] { "{11111111-2222-4333-8444-555555555555}", Upgrade, "3.14.2" }, machine.MsiInfo(msi));
        }

        [Fact]
        public void PackageWithoutProductVersionFails()
        {
            var msi = Msi("ProductCode", "{11111111-2222-4333-8444-555555555555}", "UpgradeCode", Upgrade);

            Assert.Throws<ArgumentNullException>(() => machine.MsiInfo(msi));
        }

        [Fact]
        public void InstalledProductsAreThoseSharingTheUpgradeCodeWhateverTheirVersion()
        {
            machine.AddProduct("{AAAAAAAA-0000-4000-8000-000000000001}", Upgrade.ToLowerInvariant(), "1.0");
            machine.AddProduct("{AAAAAAAA-0000-4000-8000-000000000002}", Upgrade, "2.5.1");
            machine.AddProduct("{AAAAAAAA-0000-4000-8000-000000000003}", "{0A1B2C3D-0000-4000-8000-000000000009}", "9.0");

            Assert.Equal(new[]
            {
                "True",
                "{AAAAAAAA-0000-4000-8000-000000000001} " + Upgrade + " 1.0",
                "{AAAAAAAA-0000-4000-8000-000000000002} " + Upgrade + " 2.5.1",
            }, machine.Installed(Upgrade).OrderBy(s => s, StringComparer.Ordinal));
            Assert.Equal(new[] { "False" }, machine.Installed("{0A1B2C3D-0000-4000-8000-00000000000F}"));
        }

        [Fact]
        public void EmptyPathOrUpgradeCodeIsRejected()
        {
            var installer = new WindowsInstallerImpl();
            Assert.Throws<ArgumentOutOfRangeException>(() => installer.GetMsiInfo(""));
            Assert.Throws<ArgumentOutOfRangeException>(() => installer.IsInstalled(null));
            Assert.Throws<ArgumentOutOfRangeException>(() => installer.GetInstalledInfo(""));
        }

        /// <summary>The side of the test that lives in the installer's AppDomain.</summary>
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
                // The settings by which the deployment steps get this implementation.
                StoreFrontRegistry.SetPlatformProperty("WindowsInstallerAssemblyPath", typeof(WindowsInstallerImpl).Assembly.Location);
                StoreFrontRegistry.SetPlatformProperty("WindowsInstallerType", typeof(WindowsInstallerImpl).FullName);
                WindowsInstallerFactory.ResetDefaultImplementation();
            }

            public void AddProduct(string productCode, string upgradeCode, string version)
            {
                using (var k = Hklm.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode))
                {
                    k.SetValue("UpgradeCode", upgradeCode);
                    k.SetValue("DisplayVersion", version);
                }
            }

            public string[] MsiInfo(string msi)
            {
                var info = WindowsInstallerFactory.Create().GetMsiInfo(msi);
                return new[] { info.ProductCode, info.UpgradeCode, info.Version.ToString() };
            }

            /// <summary>IsInstalled, then each installed product's codes and version.</summary>
            public string[] Installed(string upgradeCode)
            {
                var installer = WindowsInstallerFactory.Create();
                return new[] { installer.IsInstalled(upgradeCode).ToString() }
                    .Concat(installer.GetInstalledInfo(upgradeCode).Select(i => $"{i.ProductCode} {i.UpgradeCode} {i.Version}")).ToArray();
            }
        }
    }
}
