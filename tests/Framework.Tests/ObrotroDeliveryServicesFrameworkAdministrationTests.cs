using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.Framework.Administration;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Xunit;

namespace Framework.Tests.FrameworkAdministration
{
    /// <summary>A configurable feature instance as a package's factory type makes it; its configuration file comes with its data.</summary>
    public class ConfiguredInstance : ConfigurableFeatureInstanceBase
    {
        public ConfiguredInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }

        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            IsDeployed = true;
        }
    }

    /// <summary>Runs the framework administration cmdlets (178) in pwsh on the built module, over the test's framework controller.</summary>
    public class FrameworkAdministrationCmdletsTests
    {
        static string Run(string folder, string commands)
        {
            var built = AppDomain.CurrentDomain.BaseDirectory;
            var dir = new DirectoryInfo(built);
            while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
            var script = string.Join("; ",
                "Import-Module '" + typeof(Installer).Assembly.Location + "'",
                "Add-Type -Path '" + typeof(RecordingInstance).Assembly.Location + "', '" + Path.Combine(built, "Obrotro.DeliveryServices.CoreUtilities.dll") + "', '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.Deployment.Steps.dll") + "'",
                "$folder = '" + folder + "'",
                "$c = [Activator]::CreateInstance([" + typeof(RecordingInstance).FullName + "].Assembly.GetType('" + typeof(RecordingInstance).Namespace + ".MemoryFrameworkController'))",
                "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; $r.FrameworkController = $c; $r.Path = [Obrotro.DeliveryServices.Framework.Install.DSPath]::new($folder)",
                "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r)",
                "function Show { process { if ($_ -is [System.Management.Automation.ErrorRecord]) { 'error ' + $_.FullyQualifiedErrorId.Split(',')[0] } elseif ($_ -is [System.Management.Automation.WarningRecord]) { 'warning ' + $_.Message } else { $_ } } }",
                commands);
            var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"), "-NoProfile -NonInteractive -OutputFormat Text -Command -")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["TERM"] = "dumb";
            using (var pwsh = Process.Start(start))
            {
                pwsh.StandardInput.WriteLine(script);
                pwsh.StandardInput.Close();
                var error = pwsh.StandardError.ReadToEndAsync();
                var output = pwsh.StandardOutput.ReadToEnd();
                Assert.True(pwsh.WaitForExit(120000));
                Assert.True(error.Result == "", error.Result + output);
                return output.Replace("\r", "").TrimEnd();
            }
        }

        static void WithFolder(Action<string> test)
        {
            var folder = Path.Combine(Path.GetTempPath(), "dsadmin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                test(folder);
            }
            finally
            {
                // pwsh writes its log folder under a name with backslashes, which Mono's MONO_IOMAP can't remove.
                Process.Start("rm", "-rf '" + folder + "'").WaitForExit();
            }
        }

        // Framework properties, replicated folders, sites and tenants reach the controller and are
        // saved; a relative folder or a tenant id that is no GUID is an error that doesn't stop the session.
        [Fact]
        public void FrameworkSettingsCommandsChangeAndSaveTheController()
        {
            WithFolder(folder =>
            {
                var output = Run(folder, string.Join("; ",
                    "Set-DSFrameworkProperty Mode Cloud; Set-DSFrameworkProperty Other x",
                    "'properties ' + (Get-DSFrameworkProperty Mode) + ' ' + ((Get-DSFrameworkPropertyKeys) -join ',')",
                    "Remove-DSFrameworkProperty Other; 'keys ' + ((Get-DSFrameworkPropertyKeys) -join ',')",
                    "Set-DSReplicatedFolder \"$folder/a\"; Set-DSReplicatedFolder \"$folder/b\"; Set-DSReplicatedFolder data 2>&1 | Show; Remove-DSReplicatedFolder \"$folder/a\"",
                    "'folders ' + ((Get-DSReplicatedFolderNames | ForEach-Object { Split-Path $_ -Leaf }) -join ',')",
                    "Set-DSSite 1 https://store.example/; 'site ' + $c.GetSite(1).HostbaseUrl",
                    "Set-DSFrameworkProperty MultipleTenancyMode True; $t = Add-DSTenant -Name Shop; Add-DSTenant -Name Bad -Id notaguid 2>&1 | Show; 'tenant ' + ($c.Tenants.Name -contains 'Shop')",
                    "Remove-DSTenant $t.Id; 'removed ' + -not ($c.Tenants.Name -contains 'Shop')",
                    "'controller ' + ((Get-DSFrameworkController) -eq $c) + ' saves ' + $c.Saves"));
                Assert.Equal(new[]
                {
                    "properties Cloud Mode,Other",
                    "keys Mode",
                    "error System.ArgumentOutOfRangeException",
                    "folders b",
                    "site https://store.example/",
                    "error System.FormatException",
                    "tenant True",
                    "removed True",
                    "controller True saves 11",
                }, output.Split('\n'));
            });
        }

        // A class is found and instantiated by Add-DSBasicFeature under the framework's snap-in, and its
        // instance data read; a missing package, an unknown class or instance, multiple tenancy and
        // uninstalling while instances exist are refused with the reason. Removing every instance stops
        // the host's services first, which Linux lacks (uninstalling a class needs the framework's
        // System.Configuration.Install, which pwsh lacks).
        [Fact]
        public void FeatureClassesAreInstantiatedAndUninstalled()
        {
            WithFolder(folder =>
            {
                var output = Run(folder, string.Join("; ",
                    "New-Item -ItemType Directory \"$folder/class\" | Out-Null",
                    "$class = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass; $class.Type = [guid]::NewGuid(); $class.Name = 'Store'; $class.Multiplicity = -1; $class.DirectoryPath = \"$folder/class\"; $class.ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; $class.InstanceFactoryType = '" + typeof(RecordingInstance).AssemblyQualifiedName + "'; $c.AddClass($class)",
                    "Install-DSFeatureClass \"$folder/none.zip\" 3>&1 2>&1 | Show",
                    "'class ' + (Get-DSFeatureClass $class.Type).Name",
                    "$i = $class.Type | Add-DSBasicFeature -Folder \"$folder/store\"",
                    "'instance ' + (Get-DSFeatureInstanceReadOnlyProperty $i.Id Snapin) + ' ' + ((Get-DSFeatureInstanceReadOnlyPropertyKeys $i.Id) -contains 'Cmdlet')",
                    "'data ' + ($i | Get-DSFeatureInstanceProperty -Key DeployFolder) + ' ' + ((Get-DSFeatureInstancePropertyKeys $i) -contains 'DeployFolder')",
                    "Get-DSFeatureInstanceProperty ([guid]::NewGuid()) Name 2>&1 | Show",
                    "Set-DSMultipleTenancyMode 2>&1 | Show",
                    "Uninstall-DSFeatureClass $class.Type -Confirm:$false -WarningAction SilentlyContinue 2>&1 | Show",
                    "Remove-DSFeatureInstance -All -Confirm:$false -WarningAction SilentlyContinue 2>&1 | Show",
                    "Get-DSFeatureClass ([guid]::NewGuid()) -WarningAction SilentlyContinue 2>&1 | Show"));
                Assert.Equal(new[]
                {
                    "warning An error occurred installing a feature of class '" + folder + "/none.zip'.",
                    "warning File " + folder + "/none.zip not found.",
                    "error System.IO.FileNotFoundException",
                    "class Store",
                    "instance Obrotro.DeliveryServices.Framework.Commands True",
                    "data " + folder + "/store True",
                    "error Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureInstanceNotFoundException",
                    "error Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant.Exceptions.FeatureInstancesExistException",
                    "error Obrotro.DeliveryServices.Framework.Feature.Exceptions.InstancesOfClassExistException",
                    "error System.PlatformNotSupportedException",
                    "error Obrotro.DeliveryServices.Framework.Feature.Exceptions.FeatureClassNotFoundException",
                }, output.Split('\n'));
            });
        }

        // The trace commands edit the configuration of every root instance (only the switches of
        // sources on the suite's listener, the listener's file settings, clamped, and autoflush for
        // Verbose) or one instance's trace file; assembly verification is written into it too.
        [Fact]
        public void TraceAndVerificationCommandsEditTheInstancesConfiguration()
        {
            WithFolder(folder =>
            {
                var config = Path.Combine(folder, "web.config");
                File.WriteAllText(config,
                    "<configuration><system.diagnostics><sources>" +
                    "<source name='Obrotro.Store'><listeners><add name='obrotroTraceListener' /></listeners></source>" +
                    "<source name='Other'><listeners><add name='console' /></listeners></source></sources>" +
                    "<switches><add name='Obrotro.Store' value='Error' /><add name='Other' value='Error' /></switches>" +
                    "<sharedListeners><add name='obrotroTraceListener' initializeData='old.svclog' /></sharedListeners>" +
                    "<trace autoflush='false' /></system.diagnostics></configuration>");
                var output = Run(folder, string.Join("; ",
                    "$class = New-Object Obrotro.DeliveryServices.Framework.Feature.FeatureClass; $class.Type = [guid]::NewGuid(); $class.Name = 'Web'; $class.Multiplicity = -1; $class.DirectoryPath = $folder; $class.ClassDependencies = New-Object 'System.Collections.Generic.List[Obrotro.DeliveryServices.Framework.Feature.FeatureDependency]'; $class.InstanceFactoryType = '" + typeof(ConfiguredInstance).AssemblyQualifiedName + "'; $c.AddClass($class)",
                    "$data = New-Object 'System.Collections.Generic.Dictionary[string,string]'; $data['ConfigLocation'] = '" + config + "'; $ro = New-Object 'System.Collections.Generic.Dictionary[string,string]'; $ro['Name'] = 'Web'",
                    "$i = $c.CreateInstance($class, $null, [Obrotro.DeliveryServices.Framework.Feature.Data.InstanceProperties]::new($data, [Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary[string,string]]::new($ro)))",
                    "Set-DSTraceLevel -All -TraceLevel Verbose -FileCount 100000 3>&1 | Show",
                    "Set-DSTraceLevel -ConfigFile \"$folder/none.config\" -TraceLevel Info 3>&1 | Show",
                    "Set-DSTracefileLocation $i \"$folder/trace.svclog\"",
                    "Set-DSAssemblyVerification $false"));
                Assert.StartsWith("warning Supplied FileCount 100000 outside valid range, using ", output);
                Assert.EndsWith("warning Missing or invalid configuration file specified: '" + folder + "/none.config'.", output);
                var document = new XmlDocument();
                document.Load(config);
                var listener = (XmlElement)document.SelectSingleNode("//sharedListeners/add");
                Assert.Equal("Verbose", document.SelectSingleNode("//switches/add[@name='Obrotro.Store']/@value").Value);
                Assert.Equal("Error", document.SelectSingleNode("//switches/add[@name='Other']/@value").Value);
                Assert.Equal("true", document.SelectSingleNode("//trace/@autoflush").Value);
                Assert.Equal("5000", listener.GetAttribute("maxFileSizeKB"));
                Assert.Equal(folder + "/trace.svclog", listener.GetAttribute("initializeData"));
                Assert.Equal("false", document.SelectSingleNode("/configuration/runtime/generatePublisherEvidence/@enabled").Value);
                Assert.Contains("using " + listener.GetAttribute("fileCount") + ".", output);
            });
        }

        // Packages in the framework's packages folder are listed; a directory is removed (a missing
        // one is no error); a firewall rule is added by position and removed again.
        [Fact]
        public void PackageDirectoryAndFirewallCommandsWork()
        {
            WithFolder(folder =>
            {
                using (var fixture = new FrameworkFixture())
                {
                    var type = Guid.NewGuid();
                    var package = fixture.WritePackage("Store", type);
                    Directory.CreateDirectory(Path.Combine(folder, "old", "sub"));
                    var output = Run(folder, string.Join("; ",
                        "[IO.Directory]::CreateDirectory($r.Path.PackagesPath) | Out-Null; [IO.File]::Copy('" + package + "', [IO.Path]::Combine($r.Path.PackagesPath, 'Store.zip'))",
                        "'packages ' + ((Get-DSPackage).Identifier -join ',')",
                        "Remove-DSDirectory \"$folder/old\"; Remove-DSDirectory \"$folder/old\"; 'directory ' + (Test-Path \"$folder/old\")",
                        "$fw = [Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities.WindowsFirewall]",
                        "Add-DSFirewallRule Store 'Store service' /opt/store.exe; 'rule ' + $fw::GetRuleByName('Store').ApplicationName",
                        "Remove-DSFirewallRule Store; 'removed ' + -not $fw::NamedRuleExists('Store')"));
                    Assert.Equal(new[]
                    {
                        "packages " + type,
                        "directory False",
                        "rule /opt/store.exe",
                        "removed True",
                    }, output.Split('\n'));
                }
            });
        }
    }
}
