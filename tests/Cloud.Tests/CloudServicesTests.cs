using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Castle.MicroKernel.Registration;
using Cloud.Tests.CloudHttpClients;
using Mono.Security.X509;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.DeliveryServices.CloudServices;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Exceptions;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Test;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;
using Component = Castle.MicroKernel.Registration.Component;

namespace Cloud.Tests.CloudServices
{
    /// <summary>
    /// Part 207: the cloud services' startup module (hosted by the web application 075), the customer client
    /// filling a customer from the store configuration service and the feature canary, and the certificate manager.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public class CloudServicesTests
    {
        private const string Store = "{\"customerId\":\"c1\",\"authDomain\":\"ad1\",\"storeFrontDomains\":[\"store.example.test\"],\"eTag\":\"e1\","
            + "\"disabledServices\":[\"Off\"],\"feeds\":[{\"guid\":\"f1\",\"product\":\"XD7OnPrem\"},{\"guid\":\"f2\",\"product\":\"Cloud\"},"
            + "{\"guid\":\"f3\",\"product\":\"off\"}],\"preferences\":{\"favoritesEnabled\":true,\"autoLaunchDesktopEnabled\":true}}";

        // With the cloud toggles on, the module registers the configured customer and the clients that its
        // service template points at.
        [Fact]
        public void StartupModule_RegistersTheConfiguredCustomerAndItsClients()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name='obrotro.deliveryservices'><section name='cloudCustomer' "
                + "type='Obrotro.DeliveryServices.CloudServices.Configuration.CloudCustomerSection, Obrotro.DeliveryServices.CloudServices.Configuration' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><cloudCustomer serviceName='storefront' instanceId='i1' privateKey='k' "
                + "serviceTemplateUri='http://127.0.0.1:1/[service]/[customer]' /></obrotro.deliveryservices></configuration>");
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(file);
                FreshWindsorLocator.Initialize();
                var container = WindsorServiceLocatorInitializer.Locator.Container;
                var toggles = new[] { "StoreFrontCloudDeployment", "StoreFrontCloudFeatureCanary" }.Select(name => new FeatureState(name, true))
                    .Concat(new[] { new FeatureState("StoreFrontCloudSync_SkipConfigUpdates") });
                container.Register(Component.For<IFeatureToggleState>().Named("featureToggleState").Instance(new FeatureToggleState(toggles, new FeatureState[0])));

                var module = new StartupModule();
                module.PreRegisterComponents();
                module.Initialize();

                var customer = ServiceLocation.GetInstance<ICloudCustomer>();
                Assert.Equal("storefront", customer.ServiceName);
                Assert.NotSame(customer, ServiceLocation.GetInstance<ICloudCustomer>());
                Assert.IsType<CloudCustomerClient>(ServiceLocation.GetInstance<ICloudCustomerClient>());
                Assert.Equal("http://127.0.0.1:1/storefrontconfiguration", ServiceLocation.GetInstance<IStoreConfigurationServiceClient>().BaseUri);
                Assert.Equal("http://127.0.0.1:1/registry", ServiceLocation.GetInstance<ServiceClient>("cloudFeatureCanaryClient").BaseAddress.ToString());
                Assert.True(container.Kernel.HasComponent("cloudFeatureToggleState"));
                Assert.True(container.Kernel.HasComponent("certificateManager"));
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(file);
            }
        }

        // Feeds of disabled services, and on-prem feeds without the aggregation canary, are left out; a
        // preference needs its canary as well as the store's setting.
        [Fact]
        public async Task CustomerClient_FillsTheCustomerFromTheStoreAndItsCanaries()
        {
            using (var server = new LocalServer(r => Reply(200, r.Path.EndsWith("/featurecustomer/enabled") ? "{\"features\":[\"storefrontpreferences\"]}" : Store)))
            {
                var customer = new CloudCustomerSettings();
                await Client(server).GetAsync("store.example.test", customer, Canary(server));

                Assert.Equal(new[] { "/root/domains/store.example.test/stores", "/registry/c1/featurecustomer/enabled" }, server.Requests.Select(r => r.Path));
                Assert.True(customer.IsPopulated);
                Assert.Equal("c1", customer.ObrotroCloudCustomerId);
                Assert.Equal("store.example.test", customer.StoreFrontDomain);
                Assert.Equal("e1", customer.ValidityKey);
                Assert.Equal(new[] { "f2" }, customer.Feeds.Select(f => f.Guid));
                Assert.True(customer.Preferences.FavoritesEnabled);
                Assert.False(customer.Preferences.AutoLaunchDesktopEnabled);
            }
        }

        // A missing store is an audience error and any other HTTP failure is passed on, both without a retry;
        // a canary outage reads as no features and is asked again.
        [Fact]
        public async Task CustomerClient_FailuresAreNotRetried_AndACanaryOutageReadsAsNoFeatures()
        {
            int status = 404;
            using (var server = new LocalServer(r => Reply(r.Path.EndsWith("/enabled") ? 500 : status, Store)))
            {
                await Assert.ThrowsAsync<InvalidAudienceException>(() => Client(server).GetAsync("store.example.test", new CloudCustomerSettings(), Canary(server)));
                status = 503;
                await Assert.ThrowsAsync<HttpClientRequestException>(() => Client(server).GetAsync("store.example.test", new CloudCustomerSettings(), Canary(server)));
                Assert.Equal(2, server.Requests.Count);

                var canary = Canary(server);
                Assert.Empty(await canary.GetAllFeatureCanaryAsync("c1"));
                Assert.False(await canary.IsCanaryEnabledAsync("c1", "any"));
                Assert.Equal(4, server.Requests.Count);
            }
        }

        // The store certificate is kept under its thumbprint in JWT form, the key set's certificates by their key ids.
        [Fact]
        public void CertificateManager_KeepsTheStoreAndKeySetCertificates()
        {
            X509Certificate2 store = Certificate("store"), sig = Certificate("sig"), enc = Certificate("enc");
            var handler = new MockHandler();
            handler.AddMockResponse(new MockHttpResponse(new Uri("https://auth.example.test/jwks"), new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent("{\"keys\":[" + Key("k1", "sig", sig) + "," + Key("k2", "enc", enc) + "," + Key("k3", "other", store) + "]}", Encoding.UTF8, "application/json")
            }));

            var manager = new CloudCertificateManager(handler, new CryptographicSettingsBase(), new StoreReader { Certificate = store }, "https://auth.example.test/jwks");

            Assert.Equal(store, manager.GetStoreCertificate());
            Assert.Equal(store, manager[Convert.ToBase64String(store.GetCertHash()).TrimEnd('=').Replace('+', '-').Replace('/', '_')]);
            Assert.Equal(enc, manager.GetAuthEncryptCertificate());
            Assert.Equal(new[] { sig }, manager.GetAuthSignatureVerifyCertificates());
            Assert.Equal(sig, manager["k1"]);
            Assert.False(manager.ContainsKey("k3"));
        }

        private static CloudCustomerClient Client(LocalServer server)
        {
            return new CloudCustomerClient(StoreConfigurationServiceClient.CreateDefaultInstance(server.BaseUrl, "storefront", new RSACryptoServiceProvider(512).ToXmlString(true)));
        }

        private static CloudFeatureCanary Canary(LocalServer server)
        {
            return new CloudFeatureCanary(new ServiceClient(server.BaseUrl + "/registry", new ServiceKeyParameters { ServiceName = "storefront", InstanceId = "i1", SigningKey = "k" }));
        }

        private static LocalServer.Reply Reply(int status, string json)
        {
            return new LocalServer.Reply { Status = status, ContentType = "application/json", Body = Encoding.UTF8.GetBytes(json) };
        }

        private static string Key(string id, string use, X509Certificate2 certificate)
        {
            return "{\"kty\":\"RSA\",\"kid\":\"" + id + "\",\"use\":\"" + use + "\",\"x5c\":[\"" + Convert.ToBase64String(certificate.RawData) + "\"]}";
        }

        private static X509Certificate2 Certificate(string name)
        {
            var key = new RSACryptoServiceProvider(512);
            var builder = new X509CertificateBuilder(3)
            {
                SerialNumber = Guid.NewGuid().ToByteArray().Take(15).ToArray(), SubjectName = "CN=" + name, IssuerName = "CN=" + name,
                SubjectPublicKey = key, NotBefore = DateTime.UtcNow.AddDays(-1), NotAfter = DateTime.UtcNow.AddDays(1), Hash = "SHA256"
            };
            return new X509Certificate2(builder.Sign(key));
        }

        private sealed class StoreReader : IStoreTrustCertificateReader
        {
            public X509Certificate2 Certificate;

            public X509Certificate2 GetStoreCertificate(string storeName, StoreLocation storeLocation) => Certificate;
        }
    }
}
