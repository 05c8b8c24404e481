namespace Web.Tests.WebProxyFilters
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Obrotro.Web.AuthenticationManager;
    using Obrotro.Web.Proxy.Filters;
    using Xunit;

    public class ObrotroWebProxyFiltersTests
    {
        [Fact]
        public void CsrfTokenFilters_PassOnlyTheSessionTokenFromHeaderOrBounceField()
        {
            var context = new Context("POST");
            Assert.Null(Authorize(new CsrfTokenAttribute(), context).Result);   // no session token yet: one is created
            string token = CsrfToken.Get(context);
            Assert.Equal(token, HttpUtility.UrlDecode(context.Response.Cookies["CsrfToken"].Value));
            Assert.False(context.Response.Cookies["CsrfToken"].HttpOnly);

            context.Request.Headers["Csrf-Token"] = "forged";
            Assert.Equal(403, ((HttpStatusCodeResult)Authorize(new CsrfTokenAttribute(), context).Result).StatusCode);
            context.Request.Headers["Csrf-Token"] = token;
            Assert.Null(Authorize(new CsrfTokenAttribute(), context).Result);

            Assert.IsType<Obrotro.Web.Proxy.Utilities.HttpStatusActionResult>(Authorize(new PostParameterCsrfTokenAttribute(), context).Result);
            context.Request.Form["_cs"] = token;
            Assert.Null(Authorize(new PostParameterCsrfTokenAttribute(), context).Result);
        }

        [Fact]
        public void AuthCookieFilter_RefusesACookieFromAnotherSession()
        {
            var context = new Context("GET");
            AuthCookie.Set(context);
            string value = context.Response.Cookies["CtxsAuthId"].Value;
            Assert.True(context.Response.Cookies["CtxsAuthId"].HttpOnly);

            context.Request.Cookies.Add(new HttpCookie("CtxsAuthId", "old-session"));
            Assert.NotNull(Authorize(new AuthCookieAttribute(), context).Result);
            context.Request.Cookies.Set(new HttpCookie("CtxsAuthId", value));
            Assert.Null(Authorize(new AuthCookieAttribute(), context).Result);
        }

        [Fact]
        public void EncodingFilter_CompressesForTheFirstAcceptedAlgorithm()
        {
            var context = new Context("GET");
            context.Request.Headers["Accept-Encoding"] = "br, deflate";
            new EncodingFilterAttribute().OnActionExecuting(new ActionExecutingContext { HttpContext = context });
            Assert.Equal("deflate", context.Response.Headers["Content-Encoding"]);
            Assert.IsType<System.IO.Compression.DeflateStream>(context.Response.Filter);
        }

        [Fact]
        public void AuthManager_SessionEndsOnAChallengeNoNewTokenAnswersAndItsFiltersHandOnTheState()
        {
            var context = new Context("GET");
            var consumer = new Consumer();
            new AuthManagerConsumerAttribute().OnActionExecuting(new ActionExecutingContext { HttpContext = context, Controller = consumer });
            Assert.Same(AuthManager.GetAuthManager(context), consumer.AuthManager);

            consumer.AuthManager.SetPrimaryToken("primary");
            var challenge = Obrotro.DeliveryServicesClients.Utilities.ObneZoChallenge.Parse(
                "ObneZo realm=\"Store\", reason=\"stale\", locations=\"https://localhost/token\"", new System.Uri("https://localhost/Store/resources"));
            string newToken; WebReceiverChallenge answer;
            consumer.AuthManager.ProcessAuthChallenge(context, challenge, "/Citrix/StoreWeb/", System.TimeSpan.FromMinutes(5), out newToken, out answer);
            Assert.Null(newToken);
            Assert.Equal("stale", answer.Reason);
            Assert.True(((Session)context.Session).Abandoned);
            Assert.Equal("", context.Response.Cookies["CsrfToken"].Value);
            Assert.Equal("", context.Response.Cookies["CtxsAuthId"].Value);

            new ClearLastReceivedChallengeAttribute().OnActionExecuted(new ActionExecutedContext { HttpContext = context });
            Assert.Null(consumer.AuthManager.LastChallengeReceived);
        }

        // An expired token is renewed from the token issuing service the challenge names, and a later notoken challenge of the
        // same realm takes the renewed token without another call.
        [Fact]
        public void AuthManager_RenewsAnExpiredTokenAndReusesItForTheRealm()
        {
            var context = new Context("GET");
            var manager = AuthManager.GetAuthManager(context);
            manager.SetPrimaryToken("primary");
            string newToken = null; WebReceiverChallenge answer = null;
            var request = OneRequestServer.Serve(url => manager.ProcessAuthChallenge(context,
                Obrotro.DeliveryServicesClients.Utilities.ObneZoChallenge.Parse("ObneZo realm=\"Store\", reason=\"expired\", locations=\"" + url + "\"", new System.Uri("https://localhost/Store/resources")),
                "/Citrix/StoreWeb/", System.TimeSpan.FromMinutes(5), out newToken, out answer), "/Citrix/Authentication/auth/v1/token", 200, "application/vnd.obrotro.requesttokenresponse+xml",
                "<requesttokenresponse xmlns=\"http://obrotro.com/delivery-services/1-0/auth/requesttokenresponse\"><for-service>Store</for-service><issued>2020-01-01T00:00:00Z</issued>" +
                "<expiry>2020-01-01T00:05:00Z</expiry><lifetime>00:05:00</lifetime><token-template></token-template><token>renewed</token></requesttokenresponse>");
            Assert.Equal("renewed", newToken);
            Assert.Null(answer);
            Assert.Contains("Store", request.Item2);

            manager.ProcessAuthChallenge(context, Obrotro.DeliveryServicesClients.Utilities.ObneZoChallenge.Parse(
                "ObneZo realm=\"Store\", reason=\"notoken\", locations=\"http://localhost:1/none\"", new System.Uri("https://localhost/Store/other")),
                "/Citrix/StoreWeb/", System.TimeSpan.FromMinutes(5), out newToken, out answer);
            Assert.Equal("renewed", newToken);
            Assert.Null(answer);
        }

        public sealed class Consumer : Controller, IAuthManagerConsumer { public AuthManager AuthManager { get; set; } }

        private static AuthorizationContext Authorize(AuthorizeAttribute filter, Context context)
        {
            var controllerContext = new ControllerContext(context, new RouteData(), new EmptyController());
            var action = new ReflectedControllerDescriptor(typeof(EmptyController)).FindAction(controllerContext, "Index");
            var authorization = new AuthorizationContext(controllerContext, action);
            filter.OnAuthorization(authorization);
            return authorization;
        }

        public sealed class EmptyController : Controller { public void Index() { } }

        private sealed class Session : HttpSessionStateBase
        {
            readonly Dictionary<string, object> items = new Dictionary<string, object>();
            public bool Abandoned;
            public override void Abandon() { this.Abandoned = true; }
            public override object this[string name]
            {
                get { object value; this.items.TryGetValue(name, out value); return value; }
                set { this.items[name] = value; }
            }
        }

        private sealed class Request : HttpRequestBase
        {
            readonly string method;
            readonly NameValueCollection headers = new NameValueCollection(), form = new NameValueCollection(), query = new NameValueCollection();
            readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public Request(string method) { this.method = method; }
            public override string HttpMethod { get { return this.method; } }
            public override NameValueCollection Headers { get { return this.headers; } }
            public override NameValueCollection Form { get { return this.form; } }
            public override NameValueCollection QueryString { get { return this.query; } }
            public override HttpCookieCollection Cookies { get { return this.cookies; } }
            public override string ApplicationPath { get { return "/Citrix/StoreWeb"; } }
            public override bool IsSecureConnection { get { return false; } }
            public override string UserAgent { get { return "test"; } }
            public override RequestContext RequestContext { get { return new RequestContext(); } }
        }

        private sealed class Response : HttpResponseBase
        {
            readonly NameValueCollection headers = new NameValueCollection();
            readonly HttpCookieCollection cookies = new HttpCookieCollection();
            public override NameValueCollection Headers { get { return this.headers; } }
            public override HttpCookieCollection Cookies { get { return this.cookies; } }
            public override Stream Filter { get; set; } = new MemoryStream();
            public override void AppendHeader(string name, string value) { this.headers.Add(name, value); }
            public override HttpCachePolicyBase Cache { get { return new Cache(); } }
        }

        private sealed class Cache : HttpCachePolicyBase
        {
            public override void SetProxyMaxAge(System.TimeSpan delta) { }
            public override void AddValidationCallback(HttpCacheValidateHandler handler, object data) { }
        }

        private sealed class Context : HttpContextBase
        {
            readonly Request request; readonly Response response = new Response(); readonly Session session = new Session();
            public Context(string method) { this.request = new Request(method); }
            public override HttpRequestBase Request { get { return this.request; } }
            public override HttpResponseBase Response { get { return this.response; } }
            public override HttpSessionStateBase Session { get { return this.session; } }
            public override System.Security.Principal.IPrincipal User { get; set; }
            public override System.Collections.IDictionary Items { get; } = new System.Collections.Hashtable();
        }
    }
}
