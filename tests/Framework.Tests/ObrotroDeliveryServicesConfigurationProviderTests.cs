using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.ConfigurationProvider.Exceptions;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;
using Obrotro.DeliveryServices.ConfigurationProvider.Model;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.FileBased.Abstractions;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.Tenant;
using Xunit;

namespace Framework.Tests.ConfigurationProvider
{
    /// <summary>
    /// A feature's configuration as the provider's drive opens it: by the instance's ConfigTypeName,
    /// browsed and edited through the item wrappers, saved from the drive's root.
    /// </summary>
    public sealed class FeatureConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dsprovider-" + Guid.NewGuid().ToString("N"));

        public FeatureConfigurationTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private FeatureConfiguration Open(string fileName, FeatureConfigurationType type)
        {
            var file = Path.Combine(folder, fileName);
            File.WriteAllText(file, @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""settings"" type=""System.Configuration.AppSettingsSection, System.Configuration"" />
    </sectionGroup>
  </configSections>
  <connectionStrings>
    <add name=""main"" connectionString=""Server=a"" />
  </connectionStrings>
</configuration>");
            // The configuration type as the framework's feature instances record it.
            var instance = new ConfigurableFeatureInstanceBase(Guid.NewGuid(), Guid.NewGuid(), Guid.Empty,
                new InstanceProperties(new Dictionary<string, string> { { "Name", "Store" }, { "ConfigLocation", file }, { "ConfigTypeName", type.ToString() } }),
                true, new List<FeatureDependency>());
            var configuration = ConfigurationFactory.OpenConfiguration(instance);
            return configuration == null ? null : new FeatureConfiguration(configuration);
        }

        [Fact]
        public void AnExecutablesConfigurationIsEditedAndSaved()
        {
            var root = Open("feature.config", FeatureConfigurationType.Executable);
            Assert.Equal(new[] { "DeliveryServices", "ConnectionStrings" }, root.GetChildren().Select(c => c.Name));

            var strings = root.GetChildObject("connectionstrings").GetChildObject("ConnectionStrings");
            strings.GetChildObject("MAIN").SetPSProperty("connectionString", "Server=b");
            strings.AddNewItem("audit", null);
            strings.GetChildObject("audit").SetPSProperty("ConnectionString", "Server=c");
            root.Save();

            var saved = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(folder, "feature.config") }, ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings;
            Assert.Equal("Server=b", saved["main"].ConnectionString);
            Assert.Equal("Server=c", saved["audit"].ConnectionString);
        }

        [Fact]
        public void AWebApplicationsConfigurationOpensAndACustomOneDoesNot()
        {
            Assert.NotNull(Open("web.config", FeatureConfigurationType.WebApplication).GetChildObject("DeliveryServices"));
            Assert.Null(Open("custom.config", FeatureConfigurationType.Custom));
        }

        [Fact]
        public void AKeyedCollectionRefusesADuplicateKeyAndAnUnknownSetting()
        {
            var strings = Open("feature.config", FeatureConfigurationType.Executable).GetChildObject("ConnectionStrings").GetChildObject("ConnectionStrings");
            Assert.Throws<ConfigurationErrorsException>(() => strings.AddNewItem("Main", null));
            Assert.Throws<InvalidPSPropertyException>(() => strings.GetChildObject("main").SetPSProperty("colour", "red"));
        }
    }

    /// <summary>Runs Get-DSConfigurableFeatureNames in pwsh on the built module.</summary>
    public class ConfigurableFeatureNamesCmdletTests
    {
        [Fact]
        public void TheTopLevelConfigurableInstancesAreNamed()
        {
            var folder = Path.Combine(Path.GetTempPath(), "dsnames-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var store = new FeatureClass { Type = Guid.NewGuid(), Name = "Store", DirectoryPath = "store", ClassDependencies = new List<FeatureDependency>(),
                    InstanceFactoryType = typeof(ConfigurableFeatureInstanceBase).AssemblyQualifiedName };
                Func<Guid, Guid, string, FeatureInstanceDTO> instance = (id, parent, name) => new FeatureInstanceDTO
                {
                    Id = id, Parent = parent, ClassType = store.Type, Deployed = true, AdditionalDependencies = new List<FeatureDependency>(),
                    Data = new List<FeatureInstanceDataDTO> { new FeatureInstanceDataDTO { Name = "Name", Value = name } },
                    ReadOnlyData = new List<FeatureInstanceDataDTO> { new FeatureInstanceDataDTO { Name = "Tenant", Value = FrameworkTenant.DefaultTenantId.ToString() } }
                };
                var top = Guid.NewGuid();
                using (var file = File.Create(Path.Combine(folder, FileBasedFrameworkControllerBase.FrameworkRepositoryName)))
                {
                    new FrameworkMultiTenantDTO
                    {
                        FrameworkProperties = new List<FrameworkPropertyDTO>(), Tenants = new List<FrameworkTenant>(),
                        Features = new FeaturesDTO { FeatureClasses = new List<FeatureClass> { store },
                            FeatureInstances = new List<FeatureInstanceDTO> { instance(top, Guid.Empty, "Store1"), instance(Guid.NewGuid(), top, "Child"), instance(Guid.NewGuid(), Guid.Empty, "Store2") } }
                    }.Write(file);
                }

                var built = AppDomain.CurrentDomain.BaseDirectory;
                var dir = new DirectoryInfo(built);
                while (!File.Exists(Path.Combine(dir.FullName, ".tools", "pwsh"))) dir = dir.Parent;
                var start = new ProcessStartInfo(Path.Combine(dir.FullName, ".tools", "pwsh"),
                    "-NoProfile -NonInteractive -Command \"Import-Module '" + Path.Combine(built, "Obrotro.DeliveryServices.ConfigurationProvider.dll") + "'; " +
                    "Add-Type -Path '" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.dll") + "','" + Path.Combine(built, "Obrotro.DeliveryServices.Framework.FileBased.dll") + "'; " +
                    "$data = New-Object 'Collections.Generic.Dictionary[string,object]'; $data['DirectoryPath'] = '" + folder + "'; " +
                    "$r = New-Object Obrotro.DeliveryServices.Framework.Install.DSRegistry; " +
                    "$r.FrameworkController = New-Object Obrotro.DeliveryServices.Framework.FileBased.FrameworkController $data; " +
                    "[Obrotro.DeliveryServices.Framework.Install.DSRegistry]::SetRegistry($r); (Get-DSConfigurableFeatureNames) -join ','\"")
                { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
                using (var pwsh = Process.Start(start))
                {
                    var error = pwsh.StandardError.ReadToEndAsync();
                    var output = pwsh.StandardOutput.ReadToEnd();
                    Assert.True(pwsh.WaitForExit(120000));
                    Assert.True(error.Result == "", error.Result);
                    Assert.Equal("Store1,Store2", output.Trim());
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
