using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Http;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Xunit;

namespace Framework.Tests.DeploymentSteps
{
    /// <summary>
    /// A later step of a deployment that fails, so the steps before it are rolled back.
    /// </summary>
    internal sealed class FailingStep : DeploymentStep
    {
        public override void Execute(IDictionary<string, object> propertyBag)
        {
            throw new InvalidOperationException("later step failed");
        }
    }

    /// <summary>
    /// Runs the steps as the framework does, through FeatureDeployment.
    /// </summary>
    internal static class Deploy
    {
        public static void Run(params DeploymentStep[] steps)
        {
            new FeatureDeployment { Steps = new List<DeploymentStep>(steps) }.Execute();
        }

        public static void RunFailing(params DeploymentStep[] steps)
        {
            var all = new List<DeploymentStep>(steps) { new FailingStep() };
            Assert.Throws<InvalidOperationException>(() => new FeatureDeployment { Steps = all }.Execute());
        }
    }

    public class FileStepsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dssteps-" + Guid.NewGuid().ToString("N"));

        public FileStepsTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Write(string relative, string text)
        {
            var path = Path.Combine(folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private const string TraceConfig =
            "<configuration><system.diagnostics><sharedListeners>" +
            "<add name=\"obrotroTraceListener\" initializeData=\"old.svclog\" maxFileSizeKB=\"100\" />" +
            "</sharedListeners></system.diagnostics></configuration>";

        private static string Attribute(string file, string xpath, string name)
        {
            var document = new XmlDocument();
            document.Load(file);
            var element = (XmlElement)document.SelectSingleNode(xpath);
            return element.HasAttribute(name) ? element.GetAttribute(name) : null;
        }

        private const string ListenerXPath = "/configuration/system.diagnostics/sharedListeners/add[@name='obrotroTraceListener']";

        [Fact]
        public void CircularTracingStepsSetTheListenerAndRollBackToTheOldValues()
        {
            var config = Write("web.config", TraceConfig);

            Deploy.Run(new SetCircularTracingFileSizeStep(config, 10240), new SetCircularTracingFilenameStep(config, "svc.svclog"));
            Assert.Equal("10240", Attribute(config, ListenerXPath, "maxFileSizeKB"));
            Assert.Equal("svc.svclog", Attribute(config, ListenerXPath, "initializeData"));

            Deploy.RunFailing(new SetCircularTracingFileSizeStep(config, 2048), new SetCircularTracingFilenameStep(config, "new.svclog"));
            Assert.Equal("10240", Attribute(config, ListenerXPath, "maxFileSizeKB"));
            Assert.Equal("svc.svclog", Attribute(config, ListenerXPath, "initializeData"));
        }

        [Fact]
        public void SetConfigurationAttributeRollbackRemovesAnAttributeItAdded()
        {
            var config = Write("web.config", "<configuration><routing /></configuration>");

            Deploy.RunFailing(new SetConfigurationAttributeStep(config, "/configuration/routing", "hostBaseUrl", "http://localhost/"));

            Assert.Null(Attribute(config, "/configuration/routing", "hostBaseUrl"));
            Assert.Throws<FileNotFoundException>(() => Deploy.Run(new SetConfigurationAttributeStep(Path.Combine(folder, "none.config"), "/c", "a", "v")));
        }

        [Fact]
        public void MergeConfigurationAppliesAnXsltAndRollbackRestoresTheOriginalBytes()
        {
            const string original = "<configuration>\n  <appSettings />\n</configuration>\n";
            var config = Write("web.config", original);
            var xslt = Write("add.xslt",
                "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                "<xsl:template match=\"@*|node()\"><xsl:copy><xsl:apply-templates select=\"@*|node()\" /></xsl:copy></xsl:template>" +
                "<xsl:template match=\"appSettings\"><xsl:copy><add key=\"k\" value=\"v\" /></xsl:copy></xsl:template>" +
                "</xsl:stylesheet>");

            Deploy.Run(new MergeConfigurationStep(xslt, config, false));
            Assert.Equal("v", Attribute(config, "/configuration/appSettings/add[@key='k']", "value"));

            File.WriteAllText(config, original);
            Deploy.RunFailing(new MergeConfigurationStep(xslt, config, false));
            Assert.Equal(original, File.ReadAllText(config));
        }

        [Fact]
        public void MergeConfigurationChecksItsFilesBeforeAnyStepRuns()
        {
            var config = Write("web.config", "<configuration />");
            var missingMerge = Path.Combine(folder, "missing.merge.xml");

            Assert.Throws<FileNotFoundException>(() => Deploy.Run(new MergeConfigurationStep(missingMerge, config, false)));
            Deploy.Run(new MergeConfigurationStep(missingMerge, config, true));
            Assert.Equal("<configuration />", File.ReadAllText(config));

            // An unparsable configuration file is removed and the merge is skipped.
            var broken = Write("broken.config", "<configuration>");
            var merge = Write("a.merge.xml", "<modifications />");
            Deploy.Run(new MergeConfigurationStep(merge, broken, false));
            Assert.False(File.Exists(broken));
        }

        [Fact]
        public void TransformConfigurationAppliesOnlyNewerTransformsInVersionOrder()
        {
            using (var fixture = new FrameworkFixture())
            {
                var rootClass = fixture.AddClass("root");
                var childClass = fixture.AddClass("child", rootClass.Type);
                childClass.Version = "3.0";
                Directory.CreateDirectory(childClass.DirectoryPath);
                foreach (var version in new[] { "1.5", "2.1", "3.0" })
                {
                    File.WriteAllText(Path.Combine(childClass.DirectoryPath, version + ".xslt"),
                        "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                        "<xsl:template match=\"@*|node()\"><xsl:copy><xsl:apply-templates select=\"@*|node()\" /></xsl:copy></xsl:template>" +
                        "<xsl:template match=\"configuration\"><xsl:copy><xsl:apply-templates select=\"@*|node()\" /><step v=\"" + version + "\" /></xsl:copy></xsl:template>" +
                        "</xsl:stylesheet>");
                    childClass.TransformationDefinitions.Add(new TransformationDefinitionDTO { TargetFile = "web.config", TransformFile = version + ".xslt", ToVersion = version });
                }

                IFeatureInstance root = fixture.Create(rootClass);
                root.Data["DeployFolder"] = folder;
                IFeatureInstance child = fixture.Create(childClass, root);
                var config = Write("web.config", "<configuration />");

                Deploy.Run(new TransformConfigurationStep(child, new Version(2, 0)));

                var steps = new XmlDocument();
                steps.Load(config);
                var applied = steps.SelectNodes("/configuration/step/@v");
                Assert.Equal(2, applied.Count);
                Assert.Equal("2.1", applied[0].Value);
                Assert.Equal("3.0", applied[1].Value);
            }
        }

        [Fact]
        public void CopyTemplateFilesRollbackRemovesOnlyWhatItCopied()
        {
            Write(@"template/web/web.config", "<configuration />");
            Write(@"template/web/bin/app.dll", "dll");
            var target = Path.Combine(folder, "target");
            var kept = Write(@"target/kept.txt", "kept");
            var files = new FolderDTO
            {
                Name = "web",
                Files = new[] { new FileDTO { Name = "web.config" } },
                Folders = new[] { new FolderDTO { Name = "bin", Files = new[] { new FileDTO { Name = "app.dll" } } } }
            };

            Deploy.RunFailing(new CopyTemplateFilesStep(Path.Combine(folder, "template"), files, target));

            Assert.True(File.Exists(kept));
            Assert.False(File.Exists(Path.Combine(target, "web.config")));
            Assert.False(Directory.Exists(Path.Combine(target, "bin")));

            Deploy.Run(new CopyTemplateFilesStep(Path.Combine(folder, "template"), files, target));
            Assert.Equal("dll", File.ReadAllText(Path.Combine(target, "bin", "app.dll")));
            Assert.Throws<TemplateFileCopyException>(() => Deploy.Run(new CopyTemplateFilesStep(Path.Combine(folder, "template"), files, target)));
            Deploy.Run(new CopyTemplateFilesStep(Path.Combine(folder, "template"), files, target, true));
        }

        [Fact]
        public void CopyDirectoryRefusesAnExistingTargetUnlessOverwriting()
        {
            Write(@"source/a/b.txt", "new");
            var source = new DirectoryInfo(Path.Combine(folder, "source"));
            var target = new DirectoryInfo(Path.Combine(folder, "target"));
            Write(@"target/a/b.txt", "old");

            Assert.Throws<DirectoryAlreadyExistsException>(() => Deploy.Run(new CopyDirectoryStep(source, target, false)));
            Assert.Equal("old", File.ReadAllText(Path.Combine(target.FullName, "a", "b.txt")));

            Deploy.Run(new CopyDirectoryStep(source, target, true));
            Assert.Equal("new", File.ReadAllText(Path.Combine(target.FullName, "a", "b.txt")));
        }

        [Fact]
        public void RemoveStepsDeleteFoldersAndTolerateAMissingPath()
        {
            var keptFile = Write(@"root/file.txt", "x");
            Write(@"root/sub/deep/f.txt", "x");
            var root = Path.GetDirectoryName(keptFile);

            Deploy.Run(new RemoveSubDirectoriesStep(root));
            Assert.True(File.Exists(keptFile));
            Assert.Empty(Directory.GetDirectories(root));

            Assert.Throws<IOException>(() => Deploy.Run(new RemoveDirectoryStep(root, false)));
            Deploy.Run(new RemoveDirectoryStep(root), new RemoveDirectoryStep(root));
            Assert.False(Directory.Exists(root));
        }
    }

    public class FirewallStepsTests
    {
        private static string NewName()
        {
            return "rule-" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void AddRuleStepAddsATcpRuleAndRollbackKeepsARuleThatWasThereBefore()
        {
            string added = NewName(), existing = NewName(), rolledBack = NewName();
            WindowsFirewall.AddAllowProgramRule(existing, "before", "/bin/old");

            Deploy.Run(new AddWindowsFirewallRuleStep(added, "service", "/bin/svc", 8080));
            var rule = WindowsFirewall.GetRuleByName(added);
            Assert.Equal("8080", rule.LocalPorts);
            Assert.Equal("/bin/svc", rule.ApplicationName);

            Deploy.RunFailing(new AddWindowsFirewallRuleStep(rolledBack, "d", "/bin/a"), new AddWindowsFirewallRuleStep(existing, "d", "/bin/b"));
            Assert.False(WindowsFirewall.NamedRuleExists(rolledBack));
            Assert.Equal("before", WindowsFirewall.GetRuleByName(existing).Description);
        }

        [Fact]
        public void RemoveRuleStepPutsTheRuleBackOnRollback()
        {
            string name = NewName();
            WindowsFirewall.AddAllowProgramRule(name, "monitor", "/bin/monitor");

            Deploy.RunFailing(new RemoveWindowsFirewallRuleStep(name));
            var rule = WindowsFirewall.GetRuleByName(name);
            Assert.Equal("monitor", rule.Description);
            Assert.Equal("/bin/monitor", rule.ApplicationName);

            Deploy.Run(new RemoveWindowsFirewallRuleStep(name), new RemoveWindowsFirewallRuleStep(NewName()));
            Assert.False(WindowsFirewall.NamedRuleExists(name));
        }
    }

    /// <summary>
    /// Event sources in Mono's file-based event log, in a folder of the test's own.
    /// </summary>
    public class EventLogStepsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dseventlog-" + Guid.NewGuid().ToString("N"));

        public EventLogStepsTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(folder, "log"));

            // The log is there before the steps run: this event log cannot resize a log that a step
            // would create.
            EventLog.CreateEventSource("Seed", EventLoggerConstants.DefaultEventLog);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CreateEventSourceAcceptsItsOwnLogAndRefusesAnother()
        {
            Deploy.Run(new CreateEventSourceStep(EventLoggerConstants.DefaultEventLog, "Store"));
            Assert.Equal(EventLoggerConstants.DefaultEventLog, EventLog.LogNameFromSourceName("Store", "."));

            Deploy.Run(new CreateEventSourceStep("obrotro delivery services", "Store"));
            var error = Assert.Throws<InvalidEventLogNameException>(() => Deploy.Run(new CreateEventSourceStep("Other", "Store")));
            Assert.Equal(EventLoggerConstants.DefaultEventLog, error.ExistingLogName);
        }

        [Fact]
        public void SetEventSourceWritesTheSourceIntoTheLoggerSection()
        {
            File.WriteAllText(Path.Combine(folder, "web.config"),
                "<configuration><obrotro.deliveryservices><windowsEventLogger sourceName=\"_\" /></obrotro.deliveryservices></configuration>");

            Deploy.Run(
                new CreateEventSourceStep(EventLoggerConstants.DefaultEventLog, "Roaming"),
                new SetEventSourceStep(null, folder, "web.config", "Roaming", EventLoggerConstants.EventLoggerConfigPath));

            var document = new XmlDocument();
            document.Load(Path.Combine(folder, "web.config"));
            Assert.Equal("Roaming", ((XmlElement)document.SelectSingleNode("/configuration/obrotro.deliveryservices/windowsEventLogger")).GetAttribute("sourceName"));

            Assert.Throws<EventSourceNotFoundException>(() => Deploy.Run(new SetEventSourceStep(null, folder, "web.config", "Unknown", EventLoggerConstants.EventLoggerConfigPath)));
            Assert.Throws<ConfigSectionNotFoundException>(() => Deploy.Run(new SetEventSourceStep(null, folder, "web.config", "Roaming", "obrotro.deliveryservices/none")));
            Assert.Throws<FileNotFoundException>(() => Deploy.Run(new SetEventSourceStep(null, folder, "app.config", "Roaming", EventLoggerConstants.EventLoggerConfigPath)));
        }
    }

    public class ServiceAndHttpStepsTests
    {
        private const string NoSuchService = "ObrotroNoSuchService";

        [Fact]
        public void StartServiceFailureRunsTheRemedialActionAndGoesOnUnlessAskedToThrow()
        {
            int remedied = 0;
            Deploy.Run(new StartServiceStep(NoSuchService, TimeSpan.FromSeconds(1), false, () => remedied++));
            Assert.Equal(1, remedied);

            Assert.ThrowsAny<Exception>(() => Deploy.Run(new StartServiceStep(NoSuchService, TimeSpan.FromSeconds(1))));
            Assert.ThrowsAny<Exception>(() => Deploy.Run(new StopServiceStep(NoSuchService, TimeSpan.FromSeconds(1))));
        }

        [Fact]
        public void UrlPrefixGrantThatFailedIsNotRemovedOnRollback()
        {
            // http.sys is not here, so the grant fails; a rollback that tried to remove the grant
            // would fail the same way.
            var step = new AddUrlPrefixAccessStep("http://+:8000/StorefrontMonitor/", "NT SERVICE\\Monitor");
            Assert.ThrowsAny<Exception>(() => step.Execute(null));
            step.RollBack();
        }

        [Fact]
        public void MsiExceptionsReadTheirMessagesFromTheStepsResources()
        {
            Assert.Equal("The MSI package 'a.msi' could not be installed: msiexec returned 1603.",
                new MsiInstallFailedException { MsiFile = "a.msi", ErrorCode = "1603" }.Message);
            Assert.Equal("The MSI package 'a.msi' is already installed.", new MsiAlreadyInstalledException { MsiFile = "a.msi" }.Message);
        }
    }
}
