using System;
using System.Collections.Generic;
using System.IO;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Settings;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.StartUp;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.PBKDF2;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm.KeyExchange.SP800108;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Authentication.Tests.RalbeTiaKeyExchange
{
    /// <summary>
    /// Part 020: the RalbeTia key exchange of the forms protocol. Its startup module registers the handler factory
    /// under the method's name, which the forms protocol's KeyExchangeAttribute looks up; a trusted client that
    /// knows its passphrase derives the same session keys as the server.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class RalbeTiaKeyExchangeTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-rtk-" + Guid.NewGuid().ToString("N"));

        public RalbeTiaKeyExchangeTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Microsoft.Practices.ServiceLocation.ServiceLocator.SetLocatorProvider(null);
            Directory.Delete(folder, true);
        }

        private static Dictionary<string, string> Offer(string clientPublic, string clientId, string serverId) =>
            new Dictionary<string, string> { { "public", clientPublic }, { "clientid", clientId }, { "serverid", serverId } };

        [Fact]
        public void StartupModuleRegistersTheFactoryWhoseCipherATrustedClientCanTalkTo()
        {
            var file = Path.Combine(folder, "web.config");
            var passphrase = new DFAProtectedData(file).Protect("p@ss");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"ralbeTia\" type=\"Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.RalbeTiaConfigurationSection, Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><ralbeTia><trustedClients>" +
                "<trustedClient clientId=\"receiver1\" passphrase=\"" + passphrase + "\" /></trustedClients></ralbeTia></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            FreshWindsorLocator.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<RoutingSettings>().Instance(new RoutingSettings { HostBaseUrl = "https://Store.Example.test/Citrix/" }));

            var module = new RalbeTiaStartupModule();
            module.PreRegisterComponents();
            module.RegisterComponents();

            var factory = ServiceLocation.GetInstanceOrDefault<IKeyExchangeHandlerFactory>("RalbeTia");
            var handler = factory.Create(Offer("Y2xpZW50", "receiver1", "STORE.example.test"));
            var header = handler.GetResponseHeader();
            Assert.Matches("^RalbeTia public=\"[^\"]{24}\"; clientid=\"receiver1\"; serverid=\"STORE.example.test\"$", header);
            var serverCipher = handler.CreateCipher();

            // The client's side: the passphrase salted with the server's host, then the session keys from both publics.
            var serverPublic = header.Split('"')[1];
            byte[] secret, bytes;
            using (var pbkdf2 = PBKDF2Factory.Create("p@ss", "store.example.test")) secret = pbkdf2.GetBytes(32);
            using (var kdf = SP800108Factory.Create(RalbeTiaKeyExchangeHandler.Label, "Y2xpZW50:" + serverPublic, secret)) bytes = kdf.GetBytes(48);
            Func<int, byte[]> part = offset => { var b = new byte[16]; Buffer.BlockCopy(bytes, offset, b, 0, 16); return b; };
            var clientCipher = new StringSessionCipher(part(0), part(16), part(32));

            Assert.Equal("hello store", serverCipher.Decrypt(clientCipher.Encrypt("hello store")));
            Assert.Equal("hello client", clientCipher.Decrypt(serverCipher.Encrypt("hello client")));
        }

        [Fact]
        public void FactoryRefusesUnknownClientsOtherServersAndIncompleteOffers()
        {
            var routing = new RoutingSettings { HostBaseUrl = "https://store.example.test/" };
            var factory = new RalbeTiaKeyExchangeHandlerFactory(routing,
                new RalbeTiaSettings { TrustedClients = new Dictionary<string, string> { { "receiver1", "p@ss" } } });

            Assert.Null(factory.Create(Offer("Y2xpZW50", "stranger", "store.example.test")));
            Assert.Null(factory.Create(Offer("Y2xpZW50", "receiver1", "other.example.test")));
            Assert.Null(factory.Create(new Dictionary<string, string> { { "public", "Y2xpZW50" }, { "clientid", "receiver1" } }));
            Assert.Null(factory.Create(Offer("", "receiver1", "store.example.test")).CreateCipher());

            var empty = new RalbeTiaKeyExchangeHandlerFactory(routing, new RalbeTiaSettings { TrustedClients = new Dictionary<string, string>() });
            Assert.Null(empty.Create(Offer("Y2xpZW50", "receiver1", "store.example.test")));
            Assert.Throws<ArgumentOutOfRangeException>(() => new RalbeTiaKeyExchangeHandlerFactory(new RoutingSettings { HostBaseUrl = "store" }, new RalbeTiaSettings()));
        }
    }
}
