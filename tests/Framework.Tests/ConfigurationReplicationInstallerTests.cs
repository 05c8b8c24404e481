using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Framework.Tests.ConfigurationReplicationInstaller
{
    /// <summary>The configuration replication feature: its instance deployed by the framework, its cmdlets in pwsh.</summary>
    [Collection("DeliveryServicesFramework")]
    public class ConfigurationReplicationInstallerTests
    {
        const string HostConfig = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config";

        [Fact]
        public void DeployWritesTheReplicationServiceIntoTheServiceHostConfiguration()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "146_ObrotroDeliveryServicesServiceHo"))) root = root.Parent;
            var previousEventLog = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            using (var fixture = new FrameworkFixture())
            try
            {
                // The event source the instance names is there first, as the setup creates it.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "eventlog"));
                EventLog.CreateEventSource("CR", "Obrotro Delivery Services");
                var featureClass = FrameworkFixture.NewClass("ConfigurationReplication", multiplicity: 1);
                featureClass.Type = new Guid("E6BB3590-D9BD-4e76-8D4D-A340A8635413");
                featureClass.InstanceFactoryType = typeof(ConfigurationReplicationFeatureInstance).AssemblyQualifiedName;
                featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, "class");
                featureClass.TemplateFiles = new FolderDTO { Name = "Template", Files = new[] { new FileDTO { Name = HostConfig } } };
                fixture.Controller.AddClass(featureClass);
                Directory.CreateDirectory(Path.Combine(featureClass.DirectoryPath, "Template"));
                File.Copy(Path.Combine(root.FullName, "146_ObrotroDeliveryServicesServiceHo", "App.config"), Path.Combine(featureClass.DirectoryPath, "Template", HostConfig));
                var deploy = Path.Combine(fixture.InstallDir, "cr");
                var data = new Dictionary<string, string> { { "DeployFolder", deploy }, { "EventSource", "CR" }, { "StartService", "False" } };
                var readOnly = new Dictionary<string, string> { { "WindowsServiceName", "ObrotroConfigurationReplication" } };

                var instance = fixture.Controller.CreateInstance(featureClass, null, new InstanceProperties(data, new ReadOnlyDictionary<string, string>(readOnly)));

                Assert.IsType<ConfigurationReplicationFeatureInstance>(instance);
                Assert.True(instance.IsDeployed);
                var configFile = Path.Combine(deploy, HostConfig);
                var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configFile }, ConfigurationUserLevel.None);
                var endpoint = ConfigurationReplicationConfigSection.GetSection(config).Endpoint;
                Assert.Equal(new Uri("net.tcp://localhost/Obrotro/ConfigurationReplication"), endpoint.Uri);
                Assert.Equal(AuthenticationMode.certificate, endpoint.AuthenticationSettings.Mode);
                Assert.NotNull(config.GetSection("obrotro.deliveryservices/replicationServiceClient"));
                var xml = new XmlDocument();
                xml.Load(configFile);
                Assert.NotNull(xml.SelectSingleNode("/configuration/container/components/component[@id='serviceHostingStartupModule']"));
                Assert.Equal("Obrotro.DeliveryServices.ConfigurationReplication.WCF.ConfigurationReplicationStartupModule, Obrotro.DeliveryServices.ConfigurationReplication",
                    xml.SelectSingleNode("/configuration/container/components/component[@id='configurationReplicationStartupModule']/@type").Value);
                Assert.Equal("certificate", xml.SelectSingleNode("/configuration/obrotro.deliveryservices/replicationServiceClient/clientEndpoint/@authenticationMode").Value);
                Assert.Equal("CR", xml.SelectSingleNode("/configuration/obrotro.deliveryservices/windowsEventLogger/@sourceName").Value);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previousEventLog);
            }
        }

        // Returns what pwsh writes to its output and error streams, with the framework the host's
        // registry names set in the session on a folder of the test's own.
        static (string output, string error) RunWithFramework(string folder, string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(built, "Obrotro.DeliveryServices.ConfigurationReplication.Installer.dll");
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + module + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " + commands + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                return (output, error.Result);
            }
        }

        // Add and Remove go through the framework the registry names; the service's cmdlets report
        // a failed call as an error record, except the version query, which answers 0.0.0.0.
        [Fact]
        public void CmdletsReportWhatTheFrameworkAndTheServiceLack()
        {
            var folder = Path.Combine(Path.GetTempPath(), "cr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var (output, error) = RunWithFramework(folder,
                    "Add-DSConfigurationReplication '" + folder + "/cr'; Remove-DSConfigurationReplication -Confirm:$false; " +
                    "Get-DSConfigurationReplicationVersion -Hostname 127.0.0.1; Remove-DSConfigurationReplicationServerFromCluster -Confirm:$false; $Error | % FullyQualifiedErrorId; 'went on'");
                Assert.Contains("Add-DSConfigurationReplication, Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException", output);
                Assert.Contains("Remove-DSConfigurationReplication, Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException", output);
                Assert.Contains("Remove-DSConfigurationReplicationServerFromCluster, System.ArgumentNullException", output);
                Assert.Contains("0.0.0.0", output);
                Assert.Contains("went on", output);
                Assert.False(Directory.Exists(Path.Combine(folder, "cr")));
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }
    }
}
