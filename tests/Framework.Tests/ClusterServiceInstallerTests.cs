using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Xunit;

namespace Framework.Tests.ClusterServiceInstaller
{
    /// <summary>The cluster service feature: its instance deployed by the framework, its cmdlets in pwsh.</summary>
    [Collection("DeliveryServicesFramework")]
    public class ClusterServiceInstallerTests
    {
        const string HostConfig = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config";

        // The host gets both join services under the names 029's startup modules look up, the local one
        // where the cmdlets' client calls it (the named pipe, no authentication, WS security).
        [Fact]
        public void DeployWritesTheClusterJoinServicesIntoTheServiceHostConfiguration()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "146_ObrotroDeliveryServicesServiceHo"))) root = root.Parent;
            using (var fixture = new FrameworkFixture())
            {
                var featureClass = FrameworkFixture.NewClass("ClusterService", multiplicity: 1);
                featureClass.Type = new Guid("26195210-67DA-430A-AD9B-BFBE07BC1789");
                featureClass.InstanceFactoryType = typeof(ClusterServiceFeatureInstance).AssemblyQualifiedName;
                featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, "class");
                featureClass.TemplateFiles = new FolderDTO { Name = "Template", Files = new[] { new FileDTO { Name = HostConfig } } };
                fixture.Controller.AddClass(featureClass);
                Directory.CreateDirectory(Path.Combine(featureClass.DirectoryPath, "Template"));
                File.Copy(Path.Combine(root.FullName, "146_ObrotroDeliveryServicesServiceHo", "App.config"), Path.Combine(featureClass.DirectoryPath, "Template", HostConfig));
                var deploy = Path.Combine(fixture.InstallDir, "cluster");
                var data = new Dictionary<string, string> { { "DeployFolder", deploy }, { "EventSource", null }, { "StartService", "False" } };
                var readOnly = new Dictionary<string, string> { { "WindowsServiceName", "ObrotroClusterService" } };

                var instance = fixture.Controller.CreateInstance(featureClass, null, new InstanceProperties(data, new ReadOnlyDictionary<string, string>(readOnly)));

                Assert.IsType<ClusterServiceFeatureInstance>(instance);
                Assert.True(instance.IsDeployed);
                var xml = new XmlDocument();
                xml.Load(Path.Combine(deploy, HostConfig));
                const string components = "/configuration/container/components/component";
                Assert.NotNull(xml.SelectSingleNode(components + "[@id='serviceHostingStartupModule']"));
                Assert.NotNull(xml.SelectSingleNode(components + "[@type='Obrotro.DeliveryServices.ClusterService.Service.RemoteServiceStartupModule, Obrotro.DeliveryServices.ClusterService.Service']"));
                Assert.NotNull(xml.SelectSingleNode(components + "[@type='Obrotro.DeliveryServices.ClusterService.Service.LocalServiceStartupModule, Obrotro.DeliveryServices.ClusterService.Service']"));
                const string services = "/configuration/obrotro.deliveryservices/hostedServices/services/add";
                Assert.Equal("net.tcp://localhost/Obrotro/ClusterService", xml.SelectSingleNode(services + "[@name='clusterJoinService']/endpoint/@uri").Value);
                var local = xml.SelectSingleNode(services + "[@name='clusterJoinServiceLocal']/endpoint");
                Assert.Equal("net.pipe://localhost/Obrotro/ClusterService", local.Attributes["uri"].Value);
                Assert.Equal("true", local.Attributes["wsSecurity"].Value);
                Assert.Equal("none", local.SelectSingleNode("authentication/@mode").Value);
            }
        }

        // Add and Remove go through the framework the registry names; the local service's cmdlets
        // report what fails as an error record and the session goes on.
        [Fact]
        public void CmdletsReportWhatTheFrameworkAndTheServiceLack()
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var folder = Path.Combine(Path.GetTempPath(), "cs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" + Path.Combine(built, "Obrotro.DeliveryServices.ClusterService.Installer.dll") + "'; " +
                "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " +
                "Add-DSClusterService '" + folder + "/cs'; Remove-DSClusterService -Confirm:$false; Get-DSClusterServiceState; Get-DSClusterServiceLocalPasscode; " +
                "Start-DSClusterJoin -AuthorizerHostName 127.0.0.1 -Passcode 1234; $Error | % FullyQualifiedErrorId; 'went on'\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            try
            {
                using (var pwsh = Process.Start(start))
                {
                    pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.Contains("Add-DSClusterService, Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException", output);
                    Assert.Contains("Remove-DSClusterService, Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException", output);
                    Assert.Contains("Get-DSClusterServiceState, ", output);
                    Assert.Contains("Get-DSClusterServiceLocalPasscode, ", output);
                    Assert.Contains("Start-DSClusterJoin, ", output);
                    Assert.Contains("went on", output);
                }
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }
    }
}
