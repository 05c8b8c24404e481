namespace Framework.Tests.StoreFrontConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using Obrotro.DeliveryServices.Framework.Tenant;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Manager;
    using Obrotro.StoreFrontConfiguration.Model;
    using Obrotro.StoreFrontConfiguration.Model.Common;
    using Xunit;

    /// <summary>
    /// A service's settings object as a feature's section hands it out; "bad" fails validation.
    /// </summary>
    public class TestSettings : IConfigObject, IValidatedConfigObject
    {
        public string Value { get; set; }

        public void Validate(IConfigBasedFeature rootFeature)
        {
            if (Value == "bad")
            {
                throw new ConfigurationErrorsException("invalid value");
            }
        }
    }

    /// <summary>
    /// A configuration section that reads and writes <see cref="TestSettings"/>, as the suite's sections do.
    /// </summary>
    public class TestSettingsSection : ConfigurationSection, IConfigManagementSection
    {
        [ConfigurationProperty("value")]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }

        public string SectionName => SectionInformation.Name;

        public IConfigObject Get() => new TestSettings { Value = Value };

        public void Set(IConfigObject configurationObject) => Value = ((TestSettings)configurationObject).Value;
    }

    /// <summary>
    /// A config-based feature joined to its sections through a manager map, as the service models are.
    /// </summary>
    public class SettingsFeature : ConfigBasedFeature
    {
        internal static readonly ConfigObjectManagerMap Map =
            new ConfigObjectManagerMap(null, null, new HashSet<string> { "obrotro.deliveryservices/ignored" })
            {
                { "testSettings", new PropertyConfigObjectManagerMapItem<SettingsFeature, TestSettings>(x => x.Settings) },
                { string.Empty, new ConfigObjectManagerMapItem((f, s) => ((SettingsFeature)f).Fallback.Add(s.SectionName), (f, s) => { }) },
            };

        public SettingsFeature(Configuration configuration)
            : base(configuration, Guid.Empty, Guid.NewGuid())
        {
            new ConfigObjectManager(Map).PopulateObjects(configuration, this);
        }

        public TestSettings Settings { get; private set; }

        public List<string> Fallback { get; } = new List<string>();

        protected override void GetConfiguration() => new ConfigObjectManager(Map).PopulateObjects(Configuration, this);

        protected override void SetConfiguration()
        {
            new ConfigObjectManager(Map).SaveObjects(Configuration, this);
            base.SetConfiguration();
        }
    }

    public sealed class ConfigBasedFeatureTests : IDisposable
    {
        private const string ConfigText =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""testSettings"" type=""Framework.Tests.StoreFrontConfiguration.TestSettingsSection, Framework.Tests"" />
    <section name=""otherSettings"" type=""Framework.Tests.StoreFrontConfiguration.TestSettingsSection, Framework.Tests"" />
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""ignored"" type=""Framework.Tests.StoreFrontConfiguration.TestSettingsSection, Framework.Tests"" />
    </sectionGroup>
  </configSections>
  <obrotro.deliveryservices>
    <ignored value=""never read"" />
  </obrotro.deliveryservices>
  <testSettings value=""from file"" />
  <otherSettings value=""other"" />
  <system.diagnostics>
    <sharedListeners>
      <add name=""obrotroTraceListener"" type=""Listener, Tracing"" initializeData=""c:\logs\store.svclog"" maxFileSizeKB=""1024"" />
      <add name=""second"" type=""Listener, Tracing"" initializeData=""second.svclog"" maxFileSizeKB=""10"" fileCount=""7"" />
    </sharedListeners>
  </system.diagnostics>
  <system.webServer>
    <applicationInitialization skipManagedModules=""true"" />
  </system.webServer>
</configuration>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "sfconfig-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public ConfigBasedFeatureTests()
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "web.config");
            File.WriteAllText(file, ConfigText);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private SettingsFeature Open() =>
            new SettingsFeature(ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None));

        [Fact]
        public void PopulatesListenersInitializationAndMappedSectionsFromTheFile()
        {
            var feature = Open();

            Assert.Equal(FrameworkTenant.DefaultTenantId, feature.TenantId);
            Assert.Equal(2, feature.Diagnostics.SharedListeners.Count);
            var listener = feature.Diagnostics.SharedListeners.ObrotroListener;
            Assert.Equal(@"c:\logs\store.svclog", listener.InitializeData);
            Assert.Equal(1024, listener.MaxFileSizeKb);
            Assert.Equal(3, listener.FileCount);
            Assert.Equal(7, feature.Diagnostics.SharedListeners["second"].FileCount);
            Assert.Equal("from file", feature.Settings.Value);
            // The section without its own entry goes to the "" entry; the ignored path is never read.
            Assert.Equal(new[] { "otherSettings" }, feature.Fallback);
        }

        [Fact]
        public void SavingObjectsHandsEditedValuesToTheirSectionsOnly()
        {
            // Configuration.Save itself is left out: Mono's writer drops raw-XML sections and
            // writes every loaded machine-level section into the file.
            var feature = Open();
            feature.Settings.Value = "edited";

            new ConfigObjectManager(SettingsFeature.Map).SaveObjects(feature.Configuration, feature);

            Assert.Equal("edited", ((TestSettingsSection)feature.Configuration.GetSection("testSettings")).Value);
            Assert.Equal("never read", ((TestSettingsSection)feature.Configuration.GetSection("obrotro.deliveryservices/ignored")).Value);
        }

        [Fact]
        public void FailedValidationReloadsTheFeatureAndWritesNothing()
        {
            var feature = Open();
            feature.Diagnostics.SharedListeners.ObrotroListener.MaxFileSizeKb = 1;
            feature.Settings.Value = "bad";

            Assert.Throws<ConfigurationErrorsException>(() => feature.Save());

            Assert.Equal("from file", feature.Settings.Value);
            Assert.Equal(1024, feature.Diagnostics.SharedListeners.ObrotroListener.MaxFileSizeKb);
            Assert.Equal(ConfigText, File.ReadAllText(file));
        }

        [Fact]
        public void CloneIsADeepCopyOfTheSameFeatureInstance()
        {
            var feature = Open();
            feature.Diagnostics.SharedListeners.ObrotroListener.FileCount = 9;

            var clone = (ConfigBasedFeature)feature.Clone();
            clone.Diagnostics.SharedListeners.ObrotroListener.FileCount = 4;
            clone.ApplicationInitialization.SkipManagedModules = true;

            Assert.Equal(feature.FeatureInstanceId, clone.FeatureInstanceId);
            Assert.Equal(9, feature.Diagnostics.SharedListeners.ObrotroListener.FileCount);
            Assert.False(feature.ApplicationInitialization.SkipManagedModules);
        }
    }

    public class StoreFrontConfigurationUtilityTests
    {
        private sealed class Customer : ICloudCustomer
        {
            public string AuthDomain { get; set; }
            public string PrivateKey { get; set; }
            public string ServiceName { get; set; }
            public string InstanceId { get; set; }
            public string StoreFrontDomain { get; set; }
            public string ObrotroCloudCustomerId { get; set; }
            public string AuthServiceBaseUrl { get; set; }
            public string CasServiceBaseUrl { get; set; }
            public string TokenServiceId { get; set; }
            public string GetAuthServiceEndpoint(string path) => null;
            public string GetJwksEndpoint() => null;
            public string StoreNumber { get; set; }
            public string ServiceTemplateUri { get; set; }
            public string ShardId { get; set; }
            public List<ICloudFeed> Feeds { get; }
            public ICloudUserStyle UserStyle { get; }
            public IPreferences Preferences { get; }
            public List<string> FeatureCanaries { get; set; }
            public bool IsPopulated { get; set; }
            public string ValidityKey { get; }
            public string Etag { get; set; }
            public string StoreGuid { get; set; }
            public List<string> DisabledServices { get; set; }
            IAuthenticationSettingsObject IAuthenticationSettingsObject.Clone() => this;
            IStoreSettingsObject IStoreSettingsObject.Clone() => this;
            IWebReceiverSettingsObject IWebReceiverSettingsObject.Clone() => this;
            IRoamingSettingsObject IRoamingSettingsObject.Clone() => this;
        }

        [Fact]
        public void CloudServiceUrlsFillTheTemplate()
        {
            var customer = new Customer { ServiceTemplateUri = "https://[service].cloud.test/[customer]/api", ObrotroCloudCustomerId = "acme" };

            Assert.Equal("https://ticketing.cloud.test/acme/api", customer.CreateServiceLocationUrl("ticketing"));
            Assert.Equal("https://registry.cloud.test/api", customer.CreateServiceLocationUrlWithoutCustomer("registry"));
            Assert.Throws<ArgumentException>(() => customer.CreateServiceLocationUrl(" "));
            customer.ObrotroCloudCustomerId = " ";
            Assert.Throws<ArgumentException>(() => customer.CreateServiceLocationUrl("ticketing"));
        }

        [Fact]
        public void HostUrlsAreJoinedValidatedAndNamed()
        {
            Assert.Equal("https://sf.test/Obrotro/Store/auth/v1/token", HostUtilities.JoinUrlFragments("https://sf.test/", "/Obrotro/Store/", "/auth/v1/token"));
            Assert.Throws<ArgumentNullException>(() => HostUtilities.JoinUrlFragments("https://sf.test/", null));
            Assert.Equal("https-sf.test-8443", HostUtilities.CreateAudienceName(HostUtilities.ValidateHostBaseUrl("https://sf.test:8443/Obrotro")));
            Assert.Throws<ArgumentOutOfRangeException>(() => HostUtilities.ValidateHostBaseUrl("ftp://sf.test/"));
        }

        [Fact]
        public void SubnetAddressesMustBeCanonicalAndNotLinkLocalOrMulticast()
        {
            Assert.True(HostUtilities.IsValidSubnetIPAddress("10.8.0.0"));
            Assert.True(HostUtilities.IsValidSubnetIPAddress("2001:DB8::"));
            Assert.False(HostUtilities.IsValidSubnetIPAddress("0:0:0:0:0:0:0:1"));
            Assert.False(HostUtilities.IsValidSubnetIPAddress("fe80::1"));
            Assert.False(HostUtilities.IsValidSubnetIPAddress("ff02::1"));
            Assert.False(HostUtilities.IsValidSubnetIPAddress("store.test"));
        }

        [Fact]
        public void ConversionsAndServiceRefsFollowTheConfigFormats()
        {
            Assert.True(Utility.OnOffToBool("ON"));
            Assert.False(Utility.OnOffToBool("true"));
            Assert.Equal("off", Utility.BoolToOnOff(false));
            Assert.True(Utility.ServiceRefMatch(1, "/Obrotro/Store", "1__obrotro_store"));
            Assert.False(Utility.ServiceRefMatch(2, "/Obrotro/Store", "1__Obrotro_Store"));
            Assert.Equal(TimeSpan.FromSeconds(5), TimeSpan.FromTicks(5).ProjectTicksToSeconds());
            Assert.Equal(TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(2).ProjectTicksToSeconds());
            Assert.Equal("Name  : x" + Environment.NewLine + "Value : ", Utility.FormatPropertiesString(new ObjectData("x")));
        }
    }
}
