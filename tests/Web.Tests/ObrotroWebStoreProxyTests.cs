namespace Web.Tests.StoreProxy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract;
    using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
    using Obrotro.DeliveryServices.Web.Helpers;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Obrotro.Web.AuthenticationManager;
    using Obrotro.Web.JsonDataContract;
    using Obrotro.Web.Proxy.Utilities;
    using Obrotro.Web.StoreProxy.Controllers;
    using Obrotro.Web.StoreProxy.Helpers;
    using Obrotro.Web.StoreProxy.Models;
    using Xunit;
    using CommonLocator = CommonServiceLocator.ServiceLocator;
    using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader.Configuration;

    public class ObrotroWebStoreProxyTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "storeproxy-" + Guid.NewGuid().ToString("N"));
        private readonly Context context = new Context();

        static ObrotroWebStoreProxyTests()
        {
            // As the web front end's Global.asax: its serialization components and Default route.
            if (ResourcesSerialization.GetElementHandler("http://obrotro.com/delivery-services/2-0/resources", BaseResourceDtoExtensions.IdElement) == null)
                ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
            if (ResourcesSerialization.GetAttributeHandler("http://obrotro.com/delivery-services/2-0/subscriptions", SubscriptionAttributeExtensions.StatusAttribute) == null)
                ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());
            Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        // The Default route in a collection of the tests' own (other tests add routes to the global table).
        private static readonly RouteCollection Routes = new RouteCollection();

        public ObrotroWebStoreProxyTests()
        {
            Directory.CreateDirectory(this.folder);
            HttpContextBaseUtilities.CachedContext = this.context;
            var locator = new WindsorServiceLocator("<container/>");
            locator.Container.Register(Component.For<Hmac>().Named("appShortcuts").Instance(new Hmac("shortcut-key")));
            CommonLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose()
        {
            HttpContextBaseUtilities.CachedContext = null;
            CommonLocator.SetLocatorProvider(null);
            Directory.Delete(this.folder, true);
        }

        // List enumerates the store's resources into app-relative action URLs, places an unplaced subscribed app after
        // the last placed one, and an app shortcut then launches only with the store's token or from a trusted site.
        [Fact]
        public void ResourcesList_BuildsRelativeUrlsAndPositions_AndShortcutLaunchesNeedTrust()
        {
            var placed = Resource("Farm.Word", "Word", "5");
            var unplaced = Resource("Farm.Calc", "Calc", null);
            string xml = Serialization.SerializeToXml(new ResourcesDto(new[] { placed, unplaced }));
            ActionResult result = null;
            OneRequestServer.Serve(url =>
                {
                    try
                    {
                        var controller = this.Controller<ResourcesController>("Resources", "<resourcesService url='" + url + "' icaFileCacheExpiry='60' iconSize='32' />");
                        result = controller.List(new ResourcesRequestParamsDto());
                    }
                    finally
                    {
                        try { new WebClient().DownloadString(url); } catch (WebException) { } // frees the server if the list did not call it
                    }
                },
                "/Citrix/Store/resources/v2", 200, "application/xml", xml);

            var list = (JsonEnumerationDto)((JsonContractResult)result).Data;
            var calc = list.Resources.Single(r => r.Name == "Calc");
            Assert.Equal("Resources/LaunchIca/" + IdSanitiser.GetSanitisedId("Farm.Calc") + ".ica", calc.LaunchUrl);
            Assert.Equal("6", calc.Position);
            Assert.Equal("5", list.Resources.Single(r => r.Name == "Word").Position);
            Assert.NotNull(this.context.Response.Cookies["CtxsDeviceId"]);

            var resources = this.Controller<ResourcesController>("Resources", "<resourcesService url='http://127.0.0.1:1/none' />");
            Func<string, string, string> validate = (token, referrer) =>
                ((JsonValidateAppShortcutStatusDto)((JsonContractResult)resources.ValidateAppShortcutLaunch("Farm.Calc", token, referrer)).Data).Status;
            Assert.Equal("success", validate(null, "https://portal.example.test/apps/page.html"));
            Assert.Equal("success", validate(new Hmac("shortcut-key").GetHash("Calc"), "https://other.example.test/"));
            Assert.Equal("failure", validate(new Hmac("another-key").GetHash("Calc"), "https://other.example.test/"));
            Assert.Equal(404, ((HttpStatusCodeResult)resources.ValidateAppShortcutLaunch("Farm.Unknown", null, null)).StatusCode);
        }

        // A successful session launch status keeps the launch file, which LaunchIca then serves once without another call.
        [Fact]
        public void SessionsLaunchStatus_CachesTheLaunchFileThatLaunchIcaServesOnce()
        {
            var sessions = this.Controller<SessionsController>("Sessions", "<resourcesService icaFileCacheExpiry='60' />");
            ActionResult status = null;
            OneRequestServer.Serve(url =>
                {
                    sessions.StoreProxyState.SessionsMap = new Hashtable { { "S1", url } };
                    status = sessions.GetLaunchStatus("S1");
                },
                "/Citrix/Store/sessions/v1/S1/launch", 200, "application/vnd.obrotro.launchdata+xml",
                "<launch xmlns=\"" + Namespaces.LaunchData + "\" status=\"success\"><detail><ica>[Application]\r\nAddress=x\r\n</ica>"
                + "<logonTickets><ticket>t1</ticket></logonTickets></detail></launch>");

            Assert.Equal("success", ((JsonLaunchStatusDto)((JsonContractResult)status).Data).Status);
            Assert.Equal(new[] { "t1" }, sessions.StoreProxyState.IcaLogonTickets);
            var file = (FileContentResult)sessions.LaunchIca("S1");
            Assert.Equal("[Application]\r\nAddress=x\r\n", System.Text.Encoding.UTF8.GetString(file.FileContents));

            sessions.StoreProxyState.SessionsMap["S1"] = "http://127.0.0.1:1/none";
            Assert.Equal(500, ((HttpStatusCodeResult)sessions.LaunchIca("S1")).StatusCode);
            Assert.Equal(404, ((HttpStatusCodeResult)sessions.LaunchIca("S2")).StatusCode);
        }

        // The service record document is served with the receiver's configuration type, and is 404 while none is registered.
        [Fact]
        public void ServiceRecordGetDocument_ServesTheRecordOr404()
        {
            var controller = this.Controller<ServiceRecordController>("ServiceRecord", "");
            Assert.Equal(404, ((HttpStatusCodeResult)controller.GetDocument()).StatusCode);

            ConfigLoader.GetServerSettings().ServiceRecord = "<Services />";
            var content = (ContentResult)controller.GetDocument();
            Assert.Equal("<Services />", content.Content);
            Assert.Equal("application/vnd.obrotro.receiver.configure", content.ContentType);
        }

        private static ResourceDto Resource(string id, string title, string position)
        {
            var resource = new ResourceDto();
            resource.SetId(id);
            resource.SetTitle(title);
            resource.SetResourceType("Obrotro.MPS.Application");
            resource.SetLaunchIca(new LaunchIcaDto { Url = "http://sf/launch/" + id });
            resource.SetSubscriptionStatus(SubscriptionStatusDto.Subscribed);
            var properties = new SubscriptionPropertiesDto { Properties = new List<SubscriptionPropertyDto>() };
            if (position != null)
            {
                properties.Properties.Add(new SubscriptionPropertyDto { PropertyKey = "dazzle:position", Values = new List<string> { position } });
            }
            resource.SetSubscriptionData(properties);
            return resource;
        }

        // The controller as the front end's filters hand it on: settings loaded, auth manager and proxy state set.
        private T Controller<T>(string name, string serverSettings) where T : StoreBaseController, new()
        {
            string path = Path.Combine(this.folder, "web.config");
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='webReceiver' type='" + typeof(Obrotro.Web.DeliveryServicesProxy.Config.WebReceiverConfigSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><webReceiver><serverSettings>" + serverSettings
                + "<appShortcuts promptForUntrustedShortcuts='false'><trustedUrls><add url='https://portal.example.test/apps/' /></trustedUrls><gatewayUrls /></appShortcuts>"
                + "</serverSettings></webReceiver></obrotro.deliveryservices></configuration>");
            ConfigLoader.ReadConfigurationFromFile(path);

            var controller = new T();
            var routeData = new RouteData();
            routeData.Values["controller"] = name;
            var requestContext = new RequestContext(this.context, routeData);
            typeof(Controller).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new object[] { requestContext });
            controller.Url = new UrlHelper(requestContext, Routes);
            controller.AuthManager = AuthManager.GetAuthManager(this.context);
            controller.AuthManager.SetPrimaryToken("tok1");
            controller.StoreProxyState = StoreProxyState.GetResourcesProxyState(this.context);
            return controller;
        }

        private sealed class Context : HttpContextBase
        {
            private readonly HttpApplicationStateBase application = new AppState();
            private readonly Request request = new Request();
            private readonly Response response = new Response();
            private readonly Session session = new Session();
            public override HttpApplicationStateBase Application => this.application;
            public override HttpRequestBase Request => this.request;
            public override HttpResponseBase Response => this.response;
            public override HttpSessionStateBase Session => this.session;
            public override IDictionary Items { get; } = new Hashtable();
            public override object GetService(Type serviceType) => null;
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

        private sealed class Session : HttpSessionStateBase
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public override string SessionID => "session1";
            public override object this[string name]
            {
                get { return this.values.TryGetValue(name, out object value) ? value : null; }
                set { this.values[name] = value; }
            }
        }

        private sealed class Request : HttpRequestBase
        {
            private readonly NameValueCollection headers = new NameValueCollection(), form = new NameValueCollection(), query = new NameValueCollection();
            private readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public override string ApplicationPath => "/Citrix/StoreWeb";
            public override string AppRelativeCurrentExecutionFilePath => "~/";
            public override string PathInfo => "";
            public override Uri Url => new Uri("http://localhost/Citrix/StoreWeb/");
            public override string HttpMethod => "POST";
            public override string UserAgent => "test";
            public override bool IsSecureConnection => false;
            public override NameValueCollection Headers => this.headers;
            public override NameValueCollection Form => this.form;
            public override NameValueCollection QueryString => this.query;
            public override NameValueCollection ServerVariables => this.headers;
            public override HttpCookieCollection Cookies => this.cookies;
        }

        private sealed class Response : HttpResponseBase
        {
            private readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public override HttpCookieCollection Cookies => this.cookies;
            public override string ApplyAppPathModifier(string virtualPath) => virtualPath;
        }
    }
}
