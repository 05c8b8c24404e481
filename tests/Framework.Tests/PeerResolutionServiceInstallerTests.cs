using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance;
using Xunit;

namespace Framework.Tests.PeerResolutionServiceInstaller
{
    /// <summary>Runs the peer resolution service cmdlets in pwsh on the built module.</summary>
    public class PeerResolutionServiceCmdletsTests
    {
        // Returns what pwsh writes to its output and error streams.
        static (string output, string error) Run(string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var module = Path.Combine(built, "Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.dll");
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

        // The framework the host's registry names, set in the session on a folder of the test's own.
        static (string output, string error) RunWithFramework(string folder, string commands)
        {
            return Run("Add-Type -Path '" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                "$r.Path = New-Object Obrotro.DeliveryServices.Framework.Install.DSPath '" + folder + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); " + commands);
        }

        [Fact]
        public void AddNeedsExactlyOneEventSourceOptionAndThePeerResolutionClass()
        {
            var folder = Path.Combine(Path.GetTempPath(), "prs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var (output, error) = RunWithFramework(folder,
                    "Add-DSPeerResolutionService '" + folder + "/prs'; " +
                    "Add-DSPeerResolutionService '" + folder + "/prs' -EventSource PRS -UseDeliveryServicesEventSource; " +
                    "Add-DSPeerResolutionService '" + folder + "/prs' -UseDeliveryServicesEventSource; 'went on'");
                Assert.Contains("Give either -EventSource or -UseDeliveryServicesEventSource.", error);
                Assert.Contains("Give either -EventSource or -UseDeliveryServicesEventSource, not both.", error);
                Assert.Contains("FeatureClassNotFoundException", error);
                Assert.Contains("went on", output);
                Assert.False(Directory.Exists(Path.Combine(folder, "prs")));
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                System.Diagnostics.Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }

        [Fact]
        public void RemoveReportsAMissingInstance()
        {
            var folder = Path.Combine(Path.GetTempPath(), "prs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var (output, error) = RunWithFramework(folder, "Remove-DSPeerResolutionService -Confirm:$false; 'went on'");
                Assert.Contains("FeatureInstanceNotFoundException", error);
                Assert.Contains("went on", output);
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                System.Diagnostics.Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }
    }

    /// <summary>
    /// The peer resolution feature as the framework deploys it: the service host's configuration
    /// gains the module, the "pnrs" service and the event source.
    /// </summary>
    [Collection("DeliveryServicesFramework")]
    public class PeerResolutionFeatureInstanceTests
    {
        const string HostConfig = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config";

        [Fact]
        public void DeployWritesThePeerResolutionFeatureIntoTheServiceHostConfiguration()
        {
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "146_ObrotroDeliveryServicesServiceHo"))) root = root.Parent;
            var previousEventLog = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            using (var fixture = new FrameworkFixture())
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(fixture.InstallDir, "eventlog"));
                // Mono's file event log cannot size a log that a step creates: the log is there first.
                EventLog.CreateEventSource("Seed", "Obrotro Delivery Services");
                try
                {
                    var featureClass = FrameworkFixture.NewClass("PeerResolution");
                    featureClass.Type = new Guid("030DE786-4C97-4DD1-A03A-DCEF2BB58E8C");
                    featureClass.InstanceFactoryType = typeof(PeerResolutionFeatureInstance).AssemblyQualifiedName;
                    featureClass.DirectoryPath = Path.Combine(fixture.InstallDir, "class");
                    featureClass.TemplateFiles = new FolderDTO { Name = "Template", Files = new[] { new FileDTO { Name = HostConfig } } };
                    fixture.Controller.AddClass(featureClass);
                    Directory.CreateDirectory(Path.Combine(featureClass.DirectoryPath, "Template"));
                    File.Copy(Path.Combine(root.FullName, "146_ObrotroDeliveryServicesServiceHo", "App.config"), Path.Combine(featureClass.DirectoryPath, "Template", HostConfig));

                    // The folder is there before the feature deploys into it, as the setup lays it down.
                    var deployFolder = Directory.CreateDirectory(Path.Combine(fixture.InstallDir, "prs")).FullName;
                    var data = new Dictionary<string, string>
                    {
                        { "DeployFolder", deployFolder }, { "CreateDefaultEventSource", "True" }, { "EventSource", null }, { "StartService", "False" }
                    };
                    var instance = fixture.Controller.CreateInstance(featureClass, null,
                        new InstanceProperties(data, new ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "WindowsServiceName", "Obrotro Peer Resolution Service" } })));

                    Assert.IsType<PeerResolutionFeatureInstance>(instance);
                    var config = new XmlDocument();
                    config.Load(Path.Combine(deployFolder, HostConfig));
                    Assert.NotNull(config.SelectSingleNode("/configuration/container/components/component[@id='serviceHostingStartupModule']"));
                    Assert.Equal("Obrotro.DeliveryServices.PeerResolutionService.PeerResolutionStartupModule, Obrotro.DeliveryServices.PeerResolutionService",
                        config.SelectSingleNode("/configuration/container/components/component[@id='peerResolutionStartupModule']/@type").Value);
                    Assert.NotNull(config.SelectSingleNode("/configuration/obrotro.deliveryservices/hostedServices/services/add[@name='pnrs']/endpoint/@uri"));
                    Assert.NotNull(config.SelectSingleNode("/configuration/configSections/sectionGroup/section[@name='windowsEventLogger']"));
                    Assert.Equal("Obrotro Peer Resolution Service",
                        config.SelectSingleNode("/configuration/obrotro.deliveryservices/windowsEventLogger/@sourceName").Value);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previousEventLog);
                }
            }
        }
    }
}
