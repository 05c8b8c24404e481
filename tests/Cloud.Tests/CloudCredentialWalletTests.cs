using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CredentialWallet.Cloud;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;
using CloudServicesModule = Obrotro.DeliveryServices.CloudServices.StartupModule;

namespace Cloud.Tests.CredentialWallet
{
    /// <summary>
    /// Part 184: the cloud credential wallet, registered by its startup module (hosted by the web application 075)
    /// on 207's customer and ticketing client, keeping each entry as a secret ticket of the customer.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public class CloudCredentialWalletTests : IDisposable
    {
        private readonly RecordingServer server = new RecordingServer();

        public void Dispose()
        {
            server.Dispose();
        }

        // The module's wallet stores, reads and deletes an entry as one ticket, addressed by the index.
        [Fact]
        public void StartupModule_RegistersTheWallet_ThatKeepsEntriesAsTickets()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name='obrotro.deliveryservices'><section name='cloudCustomer' "
                + "type='Obrotro.DeliveryServices.CloudServices.Configuration.CloudCustomerSection, Obrotro.DeliveryServices.CloudServices.Configuration' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><cloudCustomer customerId='c1' serviceName='storefront' instanceId='i1' "
                + "privateKey='k' serviceTemplateUri='" + server.BaseUri + "[service]/[customer]/' /></obrotro.deliveryservices></configuration>");
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(file);
                FreshWindsorLocator.Initialize();
                WindsorLifestyleExtensions.UsePerWebRequestLifestyle = false;
                WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<IFeatureToggleState>().Named("featureToggleState")
                    .Instance(new FeatureToggleState(new[] { new FeatureState("StoreFrontCloudDeployment", true) }, new FeatureState[0])));
                new CloudServicesModule().PreRegisterComponents();
                new StartupModule().RegisterComponents();

                var wallet = ServiceLocation.GetInstance<ICredentialWallet>(StartupModule.CloudCredentialWalletName);
                server.Answer(200, "OK", "{\"Id\":\"t1\",\"ExpirationTime\":\"2030-01-01T00:00:00Z\"}");
                WalletRecord record = wallet.Store(new byte[] { 1, 2, 3 }, TimeSpan.FromMinutes(10));

                string id = Convert.ToBase64String(record.RawIndex).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                var add = Assert.Single(server.Requests);
                Assert.Equal(("POST", "/api/ticketing/c1/tickets"), (add.Method, add.Url));
                Assert.Contains("\"Id\":\"" + id + "\"", add.Body);
                Assert.Contains("\"Lifetime\":600", add.Body);
                Assert.Contains("{\"Name\":\"WalletItem\",\"Value\":\"AQID\"}", add.Body);
                Assert.Equal(new DateTime(2030, 1, 1), record.Expires.ToUniversalTime());

                server.Answer(200, "OK", "{\"Id\":\"" + id + "\",\"ExpirationTime\":\"2030-01-01T00:00:00Z\",\"DataItems\":[{\"Name\":\"Other\",\"Value\":\"AA\"},{\"Name\":\"WalletItem\",\"Value\":\"AQID\"}]}");
                Assert.Equal(new byte[] { 1, 2, 3 }, wallet[new Index(record.RawIndex)].EncryptedPassword);
                wallet.Delete(record.Index);

                Assert.Equal(new[] { "GET", "DELETE" }, server.Requests.Skip(1).Select(r => r.Method));
                Assert.All(server.Requests.Skip(1), r => Assert.Contains("c1/tickets", r.Url));
                Assert.All(server.Requests.Skip(1), r => Assert.Contains(id, r.Url));
            }
            finally
            {
                WindsorLifestyleExtensions.Reset();
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(file);
            }
        }

        // A ticket without the wallet item and a failing service both read as a missing entry; a failed store
        // throws, a failed delete does not; a customer without an id gets no wallet.
        [Fact]
        public void Wallet_ReadsFailuresAsMissingEntries_AndRejectsACustomerWithoutId()
        {
            var wallet = new CloudCredentialWallet(new CloudCustomerSettings { ObrotroCloudCustomerId = "c1" }, new TicketingClient(server.BaseUri));
            server.Answer(200, "OK", "{\"Id\":\"x\",\"DataItems\":[{\"Name\":\"walletitem\",\"Value\":\"AQID\"}]}");
            Assert.Throws<KeyNotFoundException>(() => wallet[new Index()]);

            server.Answer(500, "Internal Server Error", "{}");
            Assert.Throws<KeyNotFoundException>(() => wallet[new Index()]);
            Assert.Equal(typeof(Exception), Assert.ThrowsAny<Exception>(() => wallet.Store(new byte[] { 1 }, TimeSpan.FromMinutes(1))).GetType());
            wallet.Delete(new Index());
            Assert.Equal(4, server.Requests.Count);

            Assert.Throws<ArgumentOutOfRangeException>(() => new CloudCredentialWallet(new CloudCustomerSettings { ObrotroCloudCustomerId = " " }, null));
        }
    }
}
