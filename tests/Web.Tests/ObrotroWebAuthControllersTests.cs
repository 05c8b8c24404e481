namespace Web.Tests.AuthControllers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServicesClients.Utilities;
    using Obrotro.DeliveryServices.Web.Helpers;
    using Obrotro.Web.AuthControllers.Controllers;
    using Obrotro.Web.AuthenticationManager;
    using Obrotro.Web.DeliveryServicesProxy.Config;
    using Xunit;
    using ConfigLoader = Obrotro.Web.DeliveryServicesProxy.ConfigLoader.Configuration;

    public class ObrotroWebAuthControllersTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "authcontrollers-" + Guid.NewGuid().ToString("N"));
        private readonly Context context = new Context();

        // The front end's Default route, in a collection of the tests' own (other tests add routes to the global table).
        private static readonly RouteCollection Routes = new RouteCollection();

        static ObrotroWebAuthControllersTests()
        {
            Routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        public ObrotroWebAuthControllersTests()
        {
            Directory.CreateDirectory(this.folder);
            HttpContextBaseUtilities.CachedContext = this.context;
            string path = Path.Combine(this.folder, "web.config");
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='webReceiver' type='" + typeof(WebReceiverConfigSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><webReceiver><serverSettings>"
                + "<authentication tokenLifeTime='0.8:0:0.0' locationURL='Authentication/GetAuthMethods'><authMethods>"
                + "<add method='ExplicitForms' /><add method='GenericForms' /><add method='IntegratedWindows' /></authMethods></authentication>"
                + "</serverSettings></webReceiver></obrotro.deliveryservices></configuration>");
            ConfigLoader.ReadConfigurationFromFile(path);
        }

        public void Dispose()
        {
            HttpContextBaseUtilities.CachedContext = null;
            Directory.Delete(this.folder, true);
        }

        // The methods offered are the server's protocol choices that the configuration allows (one entry per method, the first
        // "Forms-" choice as generic forms), plus post-credentials and ObneZo, which no configuration gates.
        [Fact]
        public void GetAuthMethods_OffersConfiguredChoicesAsRelativeLoginUrls()
        {
            var controller = this.Controller<AuthenticationController>("Authentication");
            typeof(Obrotro.DeliveryServicesClients.Authentication.ProtocolEnumerator.ProtocolEnumerator).GetProperty("ProtocolChoices").SetValue(
                controller.AuthManager.ProtocolEnumerator,
                new RequestTokenChoices { Choices = new[] { "ExplicitForms", "CustomForms", "Forms-Saml", "Forms-Other", "GallaVik", "MireTor", "HttpBasic" }
                    .Select(p => new RequestTokenChoice { Protocol = p, Location = "https://ds.example.test/" + p }).ToList() });

            var model = (List<AuthMethodsViewModel>)((ViewResult)controller.GetAuthMethods()).Model;

            Assert.Equal(
                new[]
                {
                    "ExplicitForms ExplicitAuth/Login", "GenericForms ExplicitAuth/Login?LogonFormType=Forms-Saml",
                    "IntegratedWindows DomainPassthroughAuth/Login", "PostCredentials PostCredentialsAuth/Login", "ObneZo ObneZo/Login",
                },
                model.Select(m => m.Name + " " + m.Url));
        }

        // A post-credentials logon without a password is refused before any call, and an ObneZo logon after the
        // services challenged a bad password raises that challenge again (for the front end's filters) before any call.
        [Fact]
        public void Logins_RefuseMissingPasswordAndStoredChallenge()
        {
            Assert.Equal(400, ((HttpStatusCodeResult)this.Controller<PostCredentialsAuthController>("PostCredentialsAuth").Login("alice", null)).StatusCode);

            var obneZo = this.Controller<ObneZoController>("ObneZo");
            obneZo.AuthManager.LastChallengeReceived = (ObneZoChallenge)Activator.CreateInstance(typeof(ObneZoChallenge), true);
            typeof(ObneZoChallenge).GetProperty("Reason").SetValue(obneZo.AuthManager.LastChallengeReceived, "badpassword");
            Assert.Throws<BadPasswordException>(() => obneZo.Login());
            Assert.False(obneZo.AuthManager.IsUsingNativeToken);
        }

        private T Controller<T>(string name) where T : AuthBaseController, new()
        {
            var controller = new T();
            var routeData = new RouteData();
            routeData.Values["controller"] = name;
            var requestContext = new RequestContext(this.context, routeData);
            typeof(Controller).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new object[] { requestContext });
            controller.Url = new UrlHelper(requestContext, Routes);
            controller.AuthManager = AuthManager.GetAuthManager(this.context);
            return controller;
        }

        private sealed class Context : HttpContextBase
        {
            private readonly HttpApplicationStateBase application = new AppState();
            private readonly HttpRequestBase request = new Request();
            private readonly HttpResponseBase response = new Response();
            private readonly HttpSessionStateBase session = new Session();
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
            private readonly NameValueCollection headers = new NameValueCollection();
            public override string ApplicationPath => "/Citrix/StoreWeb";
            public override string AppRelativeCurrentExecutionFilePath => "~/";
            public override string PathInfo => "";
            public override Uri Url => new Uri("http://localhost/Citrix/StoreWeb/");
            public override NameValueCollection Headers => this.headers;
            public override NameValueCollection ServerVariables => this.headers;
        }

        private sealed class Response : HttpResponseBase
        {
            public override string ApplyAppPathModifier(string virtualPath) => virtualPath;
        }
    }
}
