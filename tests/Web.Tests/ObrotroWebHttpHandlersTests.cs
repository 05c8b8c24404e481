namespace Web.Tests.HttpHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.CloudServices.Interfaces;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.Web.HttpHandlers;
    using Obrotro.Web.Proxy.Utilities;
    using Xunit;
    using CommonLocator = CommonServiceLocator.ServiceLocator;

    public class ObrotroWebHttpHandlersTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rfweb-" + Guid.NewGuid().ToString("N"));
        private readonly WindsorServiceLocator locator = new WindsorServiceLocator("<container/>");

        public ObrotroWebHttpHandlersTests()
        {
            Directory.CreateDirectory(this.folder);
            File.WriteAllText(Path.Combine(this.folder, "receiver.appcache"), "CACHE MANIFEST\nreceiver.html\nNETWORK:\n*\n");
            File.WriteAllText(Path.Combine(this.folder, "receiver.html"), "<html></html>");
            CommonLocator.SetLocatorProvider(() => this.locator);
        }

        public void Dispose()
        {
            CommonLocator.SetLocatorProvider(null);
            HttpContext.Current = null;
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public async Task ManifestIsServedWithItsTagAnd304WhileTheListedFilesStayTheSame()
        {
            var watcher = new ManifestWatcher();
            this.locator.Container.Register(Component.For<Manifest>().Named("manifestFile").UsingFactoryMethod(() => new Manifest(this.folder, watcher, null)));

            Context first = await Request("/Citrix/StoreWeb/receiver.appcache", null);
            Assert.Equal("text/cache-manifest", first.Response.ContentType);
            Assert.StartsWith("CACHE MANIFEST\nreceiver.html\n", first.Body.ToString());
            Assert.EndsWith("# " + first.Cache.ETag + "\n", first.Body.ToString());

            Context again = await Request("/Citrix/StoreWeb/receiver.appcache", first.Cache.ETag);
            Assert.Equal(304, again.Response.StatusCode);
            Assert.Equal(string.Empty, again.Body.ToString());
            Assert.Null(again.Cache.ETag);

            // A changed client file gives the manifest a new tag, so browsers fetch the files again.
            File.AppendAllText(Path.Combine(this.folder, "receiver.html"), "<!-- v2 -->");
            Context changed = null;
            for (int i = 0; i < 50 && (changed == null || changed.Response.StatusCode == 304); i++)
            {
                Thread.Sleep(100);
                changed = await Request("/Citrix/StoreWeb/receiver.appcache", first.Cache.ETag);
            }

            Assert.Equal(200, changed.Response.StatusCode);
            Assert.NotEqual(first.Cache.ETag, changed.Cache.ETag);
            watcher.Dispose();
        }

        [Fact]
        public async Task PathsDifferingFromTheApplicationRootInCaseAreRedirectedToIt()
        {
            Context context = await Request("/citrix/storeweb/receiver.appcache", null);

            Assert.Equal("/Citrix/StoreWeb/receiver.appcache", context.RedirectedTo);
            Assert.Equal(string.Empty, context.Body.ToString());
        }

        [Fact]
        public async Task CloudCustomersGetATagOfTheirStyleAndTheStyleSheetCached()
        {
            var customer = new Customer();
            var client = new CustomerClient();
            this.locator.Container.Register(
                Component.For<Manifest>().Named("manifestFile").UsingFactoryMethod(() => new Manifest(this.folder, null, customer)),
                Component.For<ICloudCustomer>().Instance(customer),
                Component.For<ICloudCustomerClient>().Instance(client));
            HttpContext.Current = new HttpContext(new HttpRequest("", "https://acme.cloud.test/Citrix/StoreWeb/receiver.appcache", ""), new HttpResponse(TextWriter.Null));

            customer.UserStyle.LinkColor = "#123456";
            Context blue = await Request("/Citrix/StoreWeb/receiver.appcache", null);
            customer.UserStyle.LinkColor = "#654321";
            Context red = await Request("/Citrix/StoreWeb/receiver.appcache", blue.Cache.ETag);

            Assert.Equal("acme.cloud.test", client.Domain);
            Assert.Equal(Manifest.GetHashFromString("dynamicStylea { color: #123456; }\n"), blue.Cache.ETag);
            Assert.Contains("CACHE:\ncustom/style.css\n# " + blue.Cache.ETag + "\n", blue.Body.ToString());
            Assert.Equal(200, red.Response.StatusCode);
            Assert.NotEqual(blue.Cache.ETag, red.Cache.ETag);
        }

        private static async Task<Context> Request(string path, string ifNoneMatch)
        {
            var context = new Context(path, "/Citrix/StoreWeb");
            if (ifNoneMatch != null)
            {
                context.RequestHeaders["If-None-Match"] = ifNoneMatch;
            }

            await new RfWebManifestHandler().ProcessRequestAsync(context);
            return context;
        }

        private sealed class Context : HttpContextBase
        {
            public readonly StringWriter Body = new StringWriter();
            public readonly NameValueCollection RequestHeaders = new NameValueCollection();
            public readonly CachePolicy Cache = new CachePolicy();
            public string RedirectedTo;
            private readonly HttpRequestBase request;
            private readonly HttpResponseBase response;

            public Context(string path, string applicationPath)
            {
                this.request = new RequestStub(path, applicationPath, this.RequestHeaders);
                this.response = new ResponseStub(this);
            }

            public override HttpRequestBase Request => this.request;

            public override HttpResponseBase Response => this.response;
        }

        private sealed class RequestStub : HttpRequestBase
        {
            private readonly string path, applicationPath;
            private readonly NameValueCollection headers;

            public RequestStub(string path, string applicationPath, NameValueCollection headers)
            {
                this.path = path;
                this.applicationPath = applicationPath;
                this.headers = headers;
            }

            public override string Path => this.path;

            public override string ApplicationPath => this.applicationPath;

            public override NameValueCollection Headers => this.headers;
        }

        private sealed class ResponseStub : HttpResponseWrapper
        {
            private readonly Context context;

            public ResponseStub(Context context) : base(new HttpResponse(context.Body))
            {
                this.context = context;
            }

            public override HttpCachePolicyBase Cache => this.context.Cache;

            public override void RedirectPermanent(string url) => this.context.RedirectedTo = url;
        }

        private sealed class CachePolicy : HttpCachePolicyBase
        {
            public string ETag;

            public override void SetETag(string etag) => this.ETag = etag;

            public override void SetCacheability(HttpCacheability cacheability)
            {
            }
        }

        private sealed class CustomerClient : ICloudCustomerClient
        {
            public string Domain;

            public Task GetAsync(int storeId, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient) => throw new NotSupportedException();

            public Task GetAsync(string hostbase, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient)
            {
                this.Domain = hostbase;
                return Task.CompletedTask;
            }
        }

        private sealed class Style : ICloudUserStyle
        {
            public string BackgroundColor { get; set; }
            public string TextColor { get; set; }
            public string LinkColor { get; set; }
            public string HeaderLogo { get; set; }
            public string LogonLogo { get; set; }
        }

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
            public ICloudUserStyle UserStyle { get; } = new Style();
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
    }
}
