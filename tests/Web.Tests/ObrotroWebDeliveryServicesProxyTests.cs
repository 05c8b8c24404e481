namespace Web.Tests.DeliveryServicesProxy
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Web;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.Web.Helpers;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.DeliveryServicesClients.Discovery;
    using Obrotro.DeliveryServicesClients.Discovery.RequestHandler;
    using Obrotro.DeliveryServicesClients.Endpoints;
    using Obrotro.DeliveryServicesClients.Endpoints.RequestBuilder;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;
    using Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
    using Obrotro.Web.HttpHandlers;
    using Obrotro.Web.Proxy.Utilities;
    using Xunit;
    using CommonLocator = CommonServiceLocator.ServiceLocator;

    public class ObrotroWebDeliveryServicesProxyTests : IDisposable
    {
        private const string Sr = "http://www.obrotro.com/ServiceRecord";
        private readonly string folder = Path.Combine(Path.GetTempPath(), "rfweb-" + Guid.NewGuid().ToString("N"));
        private readonly Context context = new Context();

        public ObrotroWebDeliveryServicesProxyTests()
        {
            Directory.CreateDirectory(this.folder);
            HttpContextBaseUtilities.CachedContext = this.context;
        }

        public void Dispose()
        {
            HttpContextBaseUtilities.CachedContext = null;
            CommonLocator.SetLocatorProvider(null);
            Directory.Delete(this.folder, true);
        }

        // The front end reads its section, then discovery fills the store and auth endpoints from the
        // discovery document and the two endpoint lists, once.
        [Fact]
        public void RunDiscovery_FillsTheEndpointsFromTheDiscoveryDocumentOnce()
        {
            LoadSection("<serverSettings><discoveryService url='http://127.0.0.1/Store/discovery' /></serverSettings>");
            var handler = new Handler("<Discovery xmlns='" + Sr + "'><AuthEnd-point>http://sf/auth/endpoints</AuthEnd-point>"
                + "<End-point>http://sf/store/endpoints</End-point><Services><Service id='s' /></Services></Discovery>");

            Discovery.RunDiscovery(new DiscoveryClient(handler), new EndpointsClient(handler));
            Discovery.RunDiscovery(new DiscoveryClient(handler), new EndpointsClient(handler));

            ServerSettings settings = Configuration.GetServerSettings();
            Assert.Equal(new[] { "http://127.0.0.1/Store/discovery", "http://sf/store/endpoints", "http://sf/auth/endpoints" }, handler.Urls);
            Assert.True(settings.EndpointsInitialized);
            Assert.Equal("http://sf/Resources/List", settings.ResourcesService.Url);
            Assert.Equal("http://sf/Sessions/Disconnect", settings.SessionsService.DisconnectSessionUrl);
            Assert.Equal("http://sf/Token", settings.TokenService.Url);
            Assert.StartsWith("<Services", settings.ServiceRecord);
        }

        // A document without auth endpoints leaves discovery unfinished, so a later request runs it again.
        [Fact]
        public void RunDiscovery_WithoutAuthEndpoints_FailsAndStaysUninitialised()
        {
            LoadSection("<serverSettings><discoveryService url='http://127.0.0.1/Store/discovery' /></serverSettings>");
            var handler = new Handler("<Discovery xmlns='" + Sr + "'><End-point>http://sf/store/endpoints</End-point><Services /></Discovery>");

            Assert.Throws<AuthEndpointsServiceUrlNotDefinedException>(() => Discovery.RunDiscovery(new DiscoveryClient(handler), new EndpointsClient(handler)));
            Assert.False(Configuration.GetServerSettings().EndpointsInitialized);
        }

        // 231's page handler serves the client page from the file cache, asks Internet Explorer for
        // ActiveX when HTML5 is only a fallback, adds the manifest on request and answers 304 to a known tag.
        [Fact]
        public void RfWebPageHandler_ServesThePageWithItsTagAndAnswers304ToIt()
        {
            LoadSection("<clientSettings><pluginAssistant><html5 enabled='Fallback' /></pluginAssistant></clientSettings>");
            File.WriteAllText(Path.Combine(this.folder, "receiver.html"), "<html><body></body></html>");
            var locator = new WindsorServiceLocator("<container/>");
            locator.Container.Register(Component.For<FileCache>().Named("fileCache").Instance(new FileCache(this.folder)));
            CommonLocator.SetLocatorProvider(() => locator);

            this.context.Query["Manifest"] = "true";
            new RfWebPageHandler().ProcessRequest(this.context);
            Assert.Equal("IE=10; IE=9; IE=8;requiresActiveX=true;", this.context.Headers["X-UA-Compatible"]);
            Assert.Equal("<html manifest=\"receiver.appcache\"><body></body></html>", this.context.Body.ToString());

            var again = new Context();
            again.RequestHeaders["If-None-Match"] = this.context.ETag;
            HttpContextBaseUtilities.CachedContext = again;
            again.Application["CtxsWebReceiverConfiguration"] = this.context.Application["CtxsWebReceiverConfiguration"];
            new RfWebPageHandler().ProcessRequest(again);
            Assert.Equal(304, again.Response.StatusCode);
        }

        private void LoadSection(string body)
        {
            string path = Path.Combine(this.folder, "web.config");
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='webReceiver' type='" + typeof(Obrotro.Web.DeliveryServicesProxy.Config.WebReceiverConfigSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><webReceiver>" + body + "</webReceiver></obrotro.deliveryservices></configuration>");
            Configuration.ReadConfigurationFromFile(path);
        }

        private sealed class Handler : IDiscoveryRequestHandler, IEndpointsRequestHandler
        {
            public readonly List<string> Urls = new List<string>();
            private readonly string discovery;

            public Handler(string discovery) => this.discovery = discovery;

            public WebResponseWrapper GetDocument(string url)
            {
                this.Urls.Add(url);
                return new WebResponseWrapper(this.discovery);
            }

            public WebResponseWrapper List(string url)
            {
                this.Urls.Add(url);
                string list = url.Contains("auth")
                    ? Endpoint("TokenService", "http://sf/Token/")
                    : Endpoint("ListResourcesWithAutoProvision", "http://sf/Resources/List/{autoprovision}") + Endpoint("DisconnectSessions", "http://sf/Sessions/Disconnect");
                return new WebResponseWrapper("<endpoints xmlns='http://obrotro.com/deliveryservices/1-0/endpoints'>" + list + "</endpoints>");
            }

            private static string Endpoint(string id, string url) => "<endpoint id='" + id + "'><url>" + url + "</url></endpoint>";
        }

        private sealed class Context : HttpContextBase
        {
            public readonly StringWriter Body = new StringWriter();
            public readonly NameValueCollection Query = new NameValueCollection();
            public readonly NameValueCollection RequestHeaders = new NameValueCollection();
            public readonly NameValueCollection Headers = new NameValueCollection();
            public string ETag;
            private readonly HttpApplicationStateBase application = new AppState();
            private readonly HttpResponseBase response;
            private readonly HttpRequestBase request;

            public Context()
            {
                this.response = new ResponseStub(this);
                this.request = new RequestStub(this);
            }

            public override HttpApplicationStateBase Application => this.application;

            public override HttpRequestBase Request => this.request;

            public override HttpResponseBase Response => this.response;
        }

        private sealed class AppState : HttpApplicationStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public override object this[string name]
            {
                get { return this.values.TryGetValue(name, out object value) ? value : null; }
                set { this.values[name] = value; }
            }
        }

        private sealed class RequestStub : HttpRequestBase
        {
            private readonly Context context;

            public RequestStub(Context context) => this.context = context;

            public override string Path => "/Citrix/StoreWeb/receiver.html";

            public override string ApplicationPath => "/Citrix/StoreWeb";

            public override string PhysicalPath => "receiver.html";

            public override string UserAgent => "Mozilla/5.0 (Windows NT 10.0; Trident/7.0; rv:11.0)";

            public override NameValueCollection QueryString => this.context.Query;

            public override NameValueCollection Headers => this.context.RequestHeaders;
        }

        private sealed class ResponseStub : HttpResponseWrapper
        {
            private readonly Context context;

            public ResponseStub(Context context) : base(new HttpResponse(context.Body)) => this.context = context;

            public override HttpCachePolicyBase Cache => new CachePolicy(this.context);

            public override void AddHeader(string name, string value) => this.context.Headers[name] = value;
        }

        private sealed class CachePolicy : HttpCachePolicyBase
        {
            private readonly Context context;

            public CachePolicy(Context context) => this.context = context;

            public override void SetETag(string etag) => this.context.ETag = etag;

            public override void SetCacheability(HttpCacheability cacheability)
            {
            }
        }
    }
}
