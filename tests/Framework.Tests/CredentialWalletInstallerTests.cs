using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CredentialWallet.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Xunit;

namespace Framework.Tests.CredentialWalletInstaller
{
    /// <summary>The credential wallet feature: its instance deployed by the framework, its cmdlets in pwsh.</summary>
    [Collection("DeliveryServicesFramework")]
    public class CredentialWalletInstallerTests
    {
        const string HostConfig = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config";

        // Retract stops the Windows service first, which Mono's ServiceController can't enumerate.
        [Fact]
        public void DeployWritesTheWalletIntoTheServiceHostConfiguration()
        {
            using (var fixture = new FrameworkFixture())
            {
                var classDir = Path.Combine(fixture.InstallDir, "CredentialWallet");
                Directory.CreateDirectory(Path.Combine(classDir, "Template"));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HostConfig), Path.Combine(classDir, "Template", HostConfig));
                var featureClass = new FeatureClass
                {
                    Type = new Guid("dc573003-ee17-4775-a175-39b894536d35"), Name = "CredentialWallet", Multiplicity = -1, DirectoryPath = classDir,
                    InstanceFactoryType = typeof(CredentialWalletFeatureInstance).AssemblyQualifiedName,
                    ClassDependencies = new List<FeatureDependency>(),
                    TemplateFiles = new FolderDTO { Name = "Template", Files = new[] { new FileDTO { Name = HostConfig } } }
                };
                fixture.Controller.AddClass(featureClass);
                var deploy = Path.Combine(fixture.InstallDir, "deploy");
                var data = new Dictionary<string, string> { { "DeployFolder", deploy }, { "EventSource", null }, { "StartService", "False" }, { "Cluster", "True" } };
                var readOnly = new Dictionary<string, string> { { "Name", "wallet" }, { "WindowsServiceName", "ObrotroCredentialWallet" } };

                var instance = fixture.Controller.CreateInstance(featureClass, null,
                    new InstanceProperties(data, new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(readOnly)));

                Assert.IsType<CredentialWalletFeatureInstance>(instance);
                Assert.True(instance.IsDeployed);
                var configFile = Path.Combine(deploy, HostConfig);
                var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configFile }, ConfigurationUserLevel.None);
                var services = (ServiceControlsConfigSection)config.GetSection("obrotro.deliveryservices/hostedServices");
                Assert.Equal(new[] { "credentialWalletService" }, services.ServiceControls.Cast<ServiceControlElement>().Select(s => s.Name));
                var xml = new XmlDocument();
                xml.Load(configFile);
                Assert.Equal("Obrotro.DeliveryServices.CredentialWallet.Service.Startup, Obrotro.DeliveryServices.CredentialWallet.Service",
                    xml.SelectSingleNode("/configuration/container/components/component[@id='credentialWalletStartupModule']/@type").Value);
                Assert.Equal("true", xml.SelectSingleNode("/configuration/obrotro.deliveryservices/inMemoryCredentialWallet/@replicateOnWrite").Value);
            }
        }

        // Returns what pwsh writes to its output and error streams.
        static (string output, string error) Run(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(built, "Obrotro.DeliveryServices.CredentialWallet.Installer.dll");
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

        // -WhatIf stops Add before the registry; Remove needs the framework controller from the
        // registry, which Linux lacks, and reports that as an error with nothing removed.
        [Fact]
        public void CmdletsLoadAddHonoursWhatIfAndRemoveReportsAMissingFramework()
        {
            var folder = Path.Combine(Path.GetTempPath(), "cw-" + Guid.NewGuid().ToString("N"));
            var (output, error) = Run("Add-DSCredentialWallet '" + folder + "' -Cluster $false -WhatIf; " +
                                      "try { Remove-DSCredentialWallet -Confirm:$false; 'removed' } catch { $_.Exception.ToString() }");
            Assert.Equal("", error);
            Assert.Contains("What if: Performing the operation \"Add-DSCredentialWallet\" on target \"" + folder + "\"", output);
            Assert.False(Directory.Exists(folder));
            Assert.DoesNotContain("removed", output);
            Assert.Contains("RemoveDSCredentialWallet.ProcessRecord", output);
        }
    }
}
