using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Settings;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.RalbeTiaConfiguration
{
    /// <summary>
    /// The RalbeTia key exchange settings of part 021: the trusted clients of the web application's
    /// "ralbeTia" section, their passphrases protected by the delegated forms authentication feature.
    /// </summary>
    public sealed class RalbeTiaConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-rt-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public RalbeTiaConfigurationTests()
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "web.config");
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(folder, true);
        }

        private System.Configuration.Configuration WriteConfig(string clients)
        {
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"ralbeTia\" type=\"Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.RalbeTiaConfigurationSection, Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><ralbeTia><trustedClients>" + clients +
                "</trustedClients></ralbeTia></obrotro.deliveryservices></configuration>");
            return ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        [Fact]
        public void ParserUnprotectsThePassphrasesWithTheKeyBesideTheConfigAndFailsWithoutTheSection()
        {
            var protectedData = new DFAProtectedData(file);
            var a = protectedData.Protect("secretA");
            var b = protectedData.Protect("secretB");
            WriteConfig("<trustedClient clientId=\"a\" passphrase=\"" + a + "\" /><trustedClient clientId=\"b\" passphrase=\"" + b + "\" />");

            var parser = new RalbeTiaSettingsParser { SectionPath = "" };
            var settings = parser.CreateRalbeTiaSettings();
            Assert.Equal(2, settings.TrustedClients.Count);
            Assert.Equal("secretA", settings.TrustedClients["a"]);
            Assert.Equal("secretB", settings.TrustedClients["b"]);

            parser.SectionPath = "obrotro.deliveryservices/absent";
            Assert.Throws<ConfigurationErrorsException>(() => parser.CreateRalbeTiaSettings());
        }

        [Fact]
        public void SetReplacesTheTrustedClientsAndGetReadsThemBack()
        {
            var section = (RalbeTiaConfigurationSection)WriteConfig("<trustedClient clientId=\"old\" passphrase=\"x\" />").GetSection("obrotro.deliveryservices/ralbeTia");

            var clients = new TrustedClients { new TrustedClient("c1") { Passphrase = "p1" }, new TrustedClient("c2") { Passphrase = "p2" } };
            section.Set(new PreSharedKeySettings { TrustedClients = clients });

            var read = ((PreSharedKeySettings)section.Get()).TrustedClients;
            Assert.Equal(new[] { "c1:p1", "c2:p2" }, read.Select(c => c.ClientId + ":" + c.Passphrase));
            Assert.Throws<NullReferenceException>(() => section.Set(clients));
        }
    }
}
