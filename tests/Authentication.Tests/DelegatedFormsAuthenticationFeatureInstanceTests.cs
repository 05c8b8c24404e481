using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Xunit;

namespace Authentication.Tests.DelegatedFormsAuthenticationFeatureInstance
{
    /// <summary>The DFA data cmdlets in pwsh on the built module, and the feature instance's upgrade step.</summary>
    public class DFAFeatureInstanceTests
    {
        static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;

        // The host's install paths (the cmdlets' tracer logs under them) are set in the session on a folder of the test's own.
        static (string output, string error) Pwsh(string folder, string commands)
        {
            var dir = new DirectoryInfo(Built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                "-NoProfile -NonInteractive -OutputFormat Text -Command \"Import-Module '" +
                Path.Combine(Built, "Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance.dll") + "'; " +
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry([Obrotro.DeliveryServices.Framework.Install.DSRegistry]@{ Path = " +
                "[Obrotro.DeliveryServices.Framework.Install.DSPath]::new('" + folder + "') }); " + commands + "\"")
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var pwsh = Process.Start(start))
            {
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                return (output.Trim(), error.Result);
            }
        }

        static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "dfa-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ProtectedDataComesBackThroughUnprotectWithTheSameInstance()
        {
            var folder = TempFolder();
            var config = Path.Combine(folder, "web.config");
            var (output, error) = Pwsh(folder, "$d = [System.Collections.Generic.Dictionary[string,string]]::new(); $d['ConfigLocation'] = '" + config + "'; " +
                "$i = [Obrotro.DeliveryServices.Framework.Feature.Abstractions.ConfigurableFeatureInstanceBase]::new([guid]::NewGuid(), [guid]::NewGuid(), [guid]::Empty, " +
                "[Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties]::new($d), $false, $null); " +
                "$p = Protect-DSDFAData $i 'pass phrase'; $p; Unprotect-DSDFAData -Instance $i -Data $p");
            Assert.Equal("", error);
            var lines = output.Split('\n');
            Assert.Equal(2, lines.Length);
            Assert.DoesNotContain("pass phrase", lines[0]);
            Assert.Equal("pass phrase", lines[1].Trim());
        }

        // An instance without its own configuration is reported as a non-terminating error.
        [Fact]
        public void AnInstanceWithoutConfigurationIsAnError()
        {
            var (output, error) = Pwsh(TempFolder(), "$i = [Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance.DFAFeatureInstance]::new(" +
                "[guid]::NewGuid(), [guid]::NewGuid(), [guid]::Empty, [Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties]::new(), $false, $null); " +
                "Protect-DSDFAData $i secret -ErrorVariable e -ErrorAction SilentlyContinue; $e[0].FullyQualifiedErrorId; 'went on'");
            Assert.Equal("", error);
            Assert.Equal("Protect-DSDFAData, System.InvalidCastException,Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.FeatureInstance.ProtectDFAData\nwent on",
                output.Replace("\r", ""));
        }

        sealed class Controller : FrameworkControllerBase
        {
            public void Add(IFeatureInstance instance) { featureInstances[instance.Id] = instance; }
            public override void Load() { }
            public override void Save() { }
            protected override void CreateInStorage(FeatureClass featureClass) { }
            protected override void DeleteFromStorage(FeatureClass featureClass) { }
            protected override void CreateInStorage(IFeatureInstance instance) { }
            protected override void DeleteFromStorage(IFeatureInstance instance) { }
        }

        // The upgrade step encrypts the parent web application's trusted client passphrases, only
        // when upgrading from above 2.5 to above 2.6.
        [Fact]
        public void PostDeployUpdateProtectsThePassphrasesOfTheWebApplication()
        {
            var folder = TempFolder();
            var config = Path.Combine(folder, "web.config");
            File.WriteAllText(config, "<configuration><obrotro.deliveryservices><ralbeTia><trustedClients>" +
                "<trustedClient clientId='a' passphrase='secret' /><trustedClient clientId='b' />" +
                "</trustedClients></ralbeTia></obrotro.deliveryservices></configuration>");
            var controller = new Controller();
            var webApp = new WebApplicationInstance(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty,
                new InstanceProperties(new Dictionary<string, string> { { "DeployFolder", folder } }), true, null);
            var dfa = new DFAFeatureInstance(Guid.NewGuid(), Guid.NewGuid(), webApp.Id, new InstanceProperties(), true, null) { FrameworkController = controller };
            controller.Add(webApp);
            controller.Add(dfa);

            dfa.PostDeployUpdate(new Version(2, 5), new Version(2, 7), null);
            Assert.Contains("passphrase=\"secret\"", File.ReadAllText(config).Replace('\'', '"'));

            dfa.PostDeployUpdate(new Version(2, 6), new Version(2, 7), null);
            var doc = new XmlDocument();
            doc.Load(config);
            var clients = doc.SelectNodes("//trustedClient");
            var passphrase = ((XmlElement)clients[0]).GetAttribute("passphrase");
            Assert.NotEqual("secret", passphrase);
            Assert.Equal("secret", new DFAProtectedData(config).Unprotect(passphrase));
            Assert.False(((XmlElement)clients[1]).HasAttribute("passphrase"));
        }
    }
}
