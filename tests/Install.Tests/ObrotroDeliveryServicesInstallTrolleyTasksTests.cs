using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Obrotro.Cxmi.Core;
using Obrotro.DeliveryServices.Install.Trolley.Tasks;
using Xunit;

namespace Install.Tests.TrolleyTasks
{
    /// <summary>
    /// The installer's task steps as the setup engine runs them: a step named by class and method, given an
    /// Engine whose property store carries its inputs and outputs. Steps that read the registry run in an
    /// AppDomain whose HKLM (Mono keeps it in files) lies in a temporary folder.
    /// </summary>
    public class TrolleyTasksTests : IDisposable
    {
        const string Upgrade = "{0A1B2C3D-0000-4000-8000-0000000000A1}";
        readonly string root = Path.Combine(Path.GetTempPath(), "trolley-" + Guid.NewGuid().ToString("N"));
        readonly AppDomain domain;
        readonly Machine machine;

        public TrolleyTasksTests()
        {
            Directory.CreateDirectory(root);
            domain = AppDomain.CreateDomain(root, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            machine = (Machine)domain.CreateInstanceAndUnwrap(typeof(Machine).Assembly.FullName, typeof(Machine).FullName);
            machine.UseRegistryIn(root);
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            foreach (var file in new DirectoryInfo(root).GetFiles("*", SearchOption.AllDirectories)) file.IsReadOnly = false;
            Directory.Delete(root, true);
        }

        [Fact]
        public void IsMsiInstalledLooksForAnInstalledProductOfThePackagesUpgradeCode()
        {
            var idt = Path.Combine(root, "Property.idt");
            File.WriteAllText(idt, "Property\tValue\r\ns72\tl0\r\nProperty\tProperty\r\nProductCode\t{11111111-2222-4333-8444-555555555555}\r\nUpgradeCode\t" + Upgrade + "\r\nProductVersion\t3.0.0\r\n");
            var msi = Path.Combine(root, "p.msi");
            using (var p = Process.Start(new ProcessStartInfo("msibuild", $"\"{msi}\" -i \"{idt}\"") { UseShellExecute = false })) p.WaitForExit();

            Assert.Equal("0", machine.Run("MsiActions.IsMsiInstalled", MsiActions.FileNamePropertyKey, msi)[MsiActions.ResultPropertyKey]);
            machine.AddProduct("{AAAAAAAA-0000-4000-8000-000000000001}", Upgrade, "2.0.0");
            Assert.Equal("1", machine.Run("MsiActions.IsMsiInstalled", MsiActions.FileNamePropertyKey, msi)[MsiActions.ResultPropertyKey]);

            var missing = machine.Run("MsiActions.IsMsiInstalled", MsiActions.FileNamePropertyKey, Path.Combine(root, "none.msi"));
            Assert.Equal(("", "Msi file not found"), (missing[MsiActions.ResultPropertyKey], missing[MsiActions.FailurePropertyKey]));
        }

        [Fact]
        public void UpgradeStepsReadTheInstalledFrameworkFile()
        {
            // The framework file holds Windows paths; MONO_IOMAP maps them.
            var web = Directory.CreateDirectory(Path.Combine(root, "inetpub", "Obrotro", "StoreWeb")).FullName.Replace('/', '\\');
            var custom = Path.Combine(Directory.CreateDirectory(Path.Combine(web, "Custom")).FullName, "style.css");
            File.WriteAllText(custom, "");
            new FileInfo(custom).IsReadOnly = true;
            File.WriteAllText(Path.Combine(root, "framework.xml"),
                "<framework xmlns='http://obrotro.com/delivery-services/2-0/framework/'><features>" +
                "<classes><class><name>U2FReceiverPlugin</name><powerShellSdkFiles><files><file name='U2F.psm1'/></files></powerShellSdkFiles></class>" +
                "<class><name>WebReceiver</name><powerShellSdkFiles/></class></classes>" +
                "<instances><instance><id>7e0a5bcf-0000-4000-8000-000000000001</id><class>d1f86b08-6a5e-4552-b773-ff7a84edd904</class><data>" +
                "<item><name>VirtualPath</name><value>/Obrotro/StoreWeb</value></item><item><name>DeployFolder</name><value>" + web + "</value></item>" +
                "</data></instance><instance><id>7e0a5bcf-0000-4000-8000-000000000002</id><class>d2ac8c84-ac1e-4c45-9cba-bd0a71e4dcb9</class><data>" +
                "<item><name>DeployFolder</name><value>" + root + "</value></item><item><name>ConfigLocation</name><value>" + root + "/none.config</value></item>" +
                "</data></instance></instances></features></framework>");
            machine.SetValue(@"HKEY_LOCAL_MACHINE\Software\Obrotro\DeliveryServices\FrameworkControllerData", "DirectoryPath", root);

            machine.Run("UpgradeTasks.WebReceiverCustomFileReadOnlyFix");
            Assert.False(new FileInfo(custom).IsReadOnly);
            Assert.Equal("U2FReceiverPlugin", machine.Run("UpgradeTasks.CheckForAuthSDKAuthMethodsInUse")[UpgradeTasks.AuthSDKFeatureInstalled]);
            Assert.Equal(new[] { web.Substring(0, web.Length - @"\Obrotro\StoreWeb".Length) }, UpgradeTasks.ExtractDataFromXmlFile(Path.Combine(root, "framework.xml")));
            // The service's configuration doesn't load, so the step retracts and redeploys it, through Windows PowerShell.
            var redeploy = Assert.ThrowsAny<Exception>(() => machine.Run("UpgradeTasks.RedeployBrokenProtocolTransitionService"));
            Assert.StartsWith("RetractServiceInternal error", redeploy.InnerException.Message);
        }

        [Fact]
        public void SetDSErrorInfoSavesTheMsiFailureElseThePreinstallFailureBesideTheLog()
        {
            var engine = new Engine();
            engine.PropertyStore["Strings.XenAppServerRolesDidNotInstall"] = "Roles did not install";
            engine.PropertyStore["CommandLineArgs.logfile"] = Path.Combine(root, "setup.log");
            engine.PropertyStore["Failure"] = "Folder(s) x is in use.";
            FilesystemFolder.SetDSErrorInfo(engine);
            Assert.Equal(new[] { "Folder(s) x is in use.", "1001", "preinstall" }, Saved(Path.Combine(root, "setup.json")));

            engine.PropertyStore[MsiActions.MsiLogFilePath] = Path.Combine(root, "msi.log");
            engine.PropertyStore[MsiActions.MsiReturnCode] = "1603";
            engine.PropertyStore[MsiActions.FailurePropertyKey] = "Error 1603 installing MSI: 'p.msi'";
            engine.PropertyStore[MsiActions.MsiInstallMode] = "install";
            FilesystemFolder.SetDSErrorInfo(engine);
            Assert.Equal(new[] { "Error 1603 installing MSI: 'p.msi'", "1603", "install" }, Saved(Path.Combine(root, "msi.json")));
        }

        static string[] Saved(string file)
        {
            var error = JObject.Parse(File.ReadAllText(file));
            return new[] { (string)error["Message"], (string)error["Code"], (string)error["InstallMode"] };
        }

        [Fact]
        public void FolderStepsReportTheirOutcomeInTheStore()
        {
            var engine = new Engine();
            var source = Directory.CreateDirectory(Path.Combine(root, "a")).FullName;
            engine.PropertyStore[FilesystemFolder.SourcePropertyKey] = source;
            engine.PropertyStore[FilesystemFolder.TargetPropertyKey] = root;
            FilesystemFolder.Rename(engine);
            Assert.Equal("0", engine.PropertyStore[FilesystemFolder.ResultPropertyKey]);
            Assert.StartsWith("Target folder already exists", engine.PropertyStore[FilesystemFolder.FailurePropertyKey]);

            engine.PropertyStore[FilesystemFolder.TargetPropertyKey] = Path.Combine(root, "b");
            FilesystemFolder.Rename(engine);
            Assert.True(Directory.Exists(Path.Combine(root, "b")) && !Directory.Exists(source));

            engine.PropertyStore[FilesystemFolder.TargetPropertyKey] = Path.Combine(root, "b") + Path.DirectorySeparatorChar;
            FilesystemFolder.GetParent(engine);
            Assert.Equal(root, engine.PropertyStore[FilesystemFolder.ResultPropertyKey]);

            FilesystemFolder.Delete(engine);
            Assert.Equal("1", engine.PropertyStore[FilesystemFolder.ResultPropertyKey]);
            Assert.False(Directory.Exists(Path.Combine(root, "b")));
        }

        /// <summary>The side of the test that lives in the engine's AppDomain.</summary>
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

            public void SetValue(string key, string name, string value) => Registry.SetValue(key, name, value);

            public void AddProduct(string productCode, string upgradeCode, string version)
            {
                using (var k = Hklm.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + productCode))
                {
                    k.SetValue("UpgradeCode", upgradeCode);
                    k.SetValue("DisplayVersion", version);
                }
            }

            /// <summary>Runs the step (Class.Method) on an engine holding the given name/value pairs; returns its store.</summary>
            public Dictionary<string, string> Run(string step, params string[] properties)
            {
                var engine = new Engine();
                for (var i = 0; i < properties.Length; i += 2) engine.PropertyStore[properties[i]] = properties[i + 1];
                var names = step.Split('.');
                typeof(MsiActions).Assembly.GetType(typeof(MsiActions).Namespace + "." + names[0]).GetMethod(names[1]).Invoke(null, new object[] { engine });
                return new Dictionary<string, string>(engine.PropertyStore);
            }
        }
    }
}
