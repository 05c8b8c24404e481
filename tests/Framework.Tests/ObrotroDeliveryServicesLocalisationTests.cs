namespace Framework.Tests.DeliveryServicesLocalisation
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Localisation;
    using Obrotro.DeliveryServices.Localisation.Interfaces;
    using Xunit;

    [Collection("DeliveryServicesConfiguration")]
    public class ObrotroDeliveryServicesLocalisationTests : IDisposable
    {
        // Resource paths resolve against the folder of the application's configuration file.
        private static readonly string ConfigDir = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
        private readonly string name = "loc" + Guid.NewGuid().ToString("N");
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "ds-localisation-" + Guid.NewGuid().ToString("N") + ".config");

        public ObrotroDeliveryServicesLocalisationTests()
        {
            Directory.CreateDirectory(Path.Combine(ConfigDir, name));
            WriteResx("Strings.resx", "Greeting", "Hello {0}", "Title", "Store", "Pair", "{0} and {1}");
            WriteResx("Strings.fr.resx", "Greeting", "Bonjour {0}");
            WriteResx("Strings.de-DE.resx", "Title", "Laden");
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
            Directory.Delete(Path.Combine(ConfigDir, name), true);
        }

        private void WriteResx(string file, params string[] pairs)
        {
            string data = string.Concat(Enumerable.Range(0, pairs.Length / 2).Select(i =>
                "<data name=\"" + pairs[2 * i] + "\" xml:space=\"preserve\"><value>" + pairs[2 * i + 1] + "</value></data>"));
            File.WriteAllText(Path.Combine(ConfigDir, name, file),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><root>" +
                "<resheader name=\"resmimetype\"><value>text/microsoft-resx</value></resheader>" +
                "<resheader name=\"version\"><value>2.0</value></resheader>" +
                "<resheader name=\"reader\"><value>System.Resources.ResXResourceReader, System.Windows.Forms</value></resheader>" +
                "<resheader name=\"writer\"><value>System.Resources.ResXResourceWriter, System.Windows.Forms</value></resheader>" + data + "</root>");
        }

        private LocalisationConfigurationParser Configure(string resourceSets)
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"localisation\" type=\"" +
                typeof(LocalisationConfigSection).FullName + ", " + typeof(LocalisationConfigSection).Assembly.GetName().Name +
                "\" /></sectionGroup></configSections><obrotro.deliveryservices><localisation>" + resourceSets +
                "</localisation></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);
            return new LocalisationConfigurationParser();
        }

        [Fact]
        public void ConfiguredFactoryLocalisesPrefixedKeysInCultureOrder()
        {
            ILocaliserFactory factory = Configure("<add prefix=\"Common\" resourcePath=\"" + name + "/Strings\" />").CreateLocaliserFactory();

            ILocaliser localiser = factory.Create(new[] { CultureInfo.GetCultureInfo("fr-CA"), CultureInfo.GetCultureInfo("de-DE") });
            Assert.Equal("Bonjour Ann", localiser.GetString("Common:Greeting", "Ann"));
            Assert.Equal("Laden", localiser.GetString("Common:Title"));
            Assert.Equal("Hello Ann", factory.Create(new CultureInfo[0]).GetString("Common:Greeting", "Ann"));
            // Misses give the key back: unknown prefix, unknown key, badly formed key, too few format arguments.
            Assert.Equal("Other:Title", localiser.GetString("Other:Title"));
            Assert.Equal("Common:Nothing", localiser.GetString("Common:Nothing"));
            Assert.Equal("Common:A:Title", localiser.GetString("Common:A:Title"));
            Assert.Equal("Common:Pair", localiser.GetString("Common:Pair", "one"));
        }

        [Fact]
        public void ResourcePathOutsideTheConfigurationFolderOrRepeatedPrefixStopsTheLoad()
        {
            Assert.Throws<Exception>(() => Configure("<add prefix=\"Common\" resourcePath=\"../" + name + "/Strings\" />").CreateLocalisedResourceProvider());

            var provider = new PrefixedLocalisedResourceProvider();
            provider.AddResourceSet("Common", new ResXFileResourceManager("Strings", Path.Combine(ConfigDir, name)));
            var duplicate = Assert.Throws<ArgumentException>(() => provider.AddResourceSet("Common", new ResXFileResourceManager("Strings", Path.Combine(ConfigDir, name))));
            Assert.Equal("prefix", duplicate.ParamName);
            Assert.StartsWith("A resource has already been registered for the prefix 'Common'", duplicate.Message);
            Assert.Equal(new[] { "en", "fr", "de-DE" }.OrderBy(n => n), provider.AvailableLocales.Select(c => c.Name).OrderBy(n => n));
        }

        [Fact]
        public void CultureCodesAreCutToTwoPartsAndBadOnesGiveNull()
        {
            Assert.Equal("zh-Hans", LocaleUtilities.GetCulture("zh-Hans-CN").Name);
            Assert.Null(LocaleUtilities.GetCulture("en;q=0.5"));
            Assert.Null(LocaleUtilities.GetCulture("xx-nowhere"));
            Assert.Equal(new[] { "fr-CA", "fr" }, LocaleUtilities.EnumerateCultureHierarchy(CultureInfo.GetCultureInfo("fr-CA")).Select(c => c.Name));
        }
    }
}
