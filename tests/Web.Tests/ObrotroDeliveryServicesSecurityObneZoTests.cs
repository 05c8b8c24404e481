using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CommonServiceLocator;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
using Obrotro.DeliveryServices.Security.ObneZo.Configuration;
using Obrotro.DeliveryServices.Security.ObneZo.Configuration.Factories;
using Obrotro.DeliveryServices.Security.ObneZo.Configuration.Settings;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Xunit;
using SmModel = Obrotro.StoreFront.Model.SessionManager;

namespace Web.Tests.SecurityObneZo
{
    public class ObrotroDeliveryServicesSecurityObneZoTests : IDisposable
    {
        private readonly DictionaryLocator locator = new DictionaryLocator();

        public ObrotroDeliveryServicesSecurityObneZoTests()
        {
            locator.Services[typeof(RoutingSettings)] = new RoutingSettings { HostBaseUrl = "https://ds.test", ServiceName = "Store" };
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);


        private sealed class Request : HttpRequestBase
        {
            public readonly NameValueCollection Values = new NameValueCollection();
            public override NameValueCollection Headers => Values;
            public override string ApplicationPath => "/Obrotro";
        }

        private sealed class Response : HttpResponseBase
        {
            public readonly NameValueCollection Values = new NameValueCollection();
            public override int StatusCode { get; set; }
            public override void AddHeader(string name, string value) => Values.Add(name, value);
        }

        private sealed class App : HttpApplicationStateBase { }

        private sealed class Context : HttpContextBase
        {
            private readonly Hashtable items = new Hashtable();
            public readonly Request Req = new Request();
            public readonly Response Resp = new Response();
            public override HttpRequestBase Request => Req;
            public override HttpResponseBase Response => Resp;
            public override HttpApplicationStateBase Application => new App();
            public override IDictionary Items => items;
        }

        // A controller as the services write them: it hands on its token manager and takes the principal.
        private sealed class Consumer : Controller, IObneZoConsumer
        {
            public ITokenManager TokenManager { get; set; }
            public IClaimsPrincipal ClaimsPrincipal { get; set; }
            public ITokenService TokenService { get; set; }
            public IToken AuthenticationToken { get; set; }
        }

        private sealed class Token : TokenBase
        {
            public Token(IClaimsPrincipal principal) : base("owner", principal, DateTime.UtcNow, DateTime.UtcNow.AddHours(1), null, null, null, null) { }
            public override bool IsValid() => true;
        }

        // Tokens "good" (claim type b), "expired" and anything else (invalid).
        private sealed class Service : TokenServiceBase
        {
            public Service(ITrustedIssuers issuers) : base("svc", "Service", null, issuers, null, null) { }

            public override IToken Deserialize(string tokenString)
            {
                if (tokenString == "expired") throw new ExpiredException();
                if (tokenString != "good") throw new FormatException();
                return new Token(new ClaimsPrincipalBase(new IdentityBase("user", "ObneZo", true),
                    new[] { new Claim(null, "b", "v", "string", "svc", "svc", null) }));
            }
        }

        private static ActionExecutingContext Executing(Context http, Consumer consumer, bool withServiceId = true)
        {
            var issuers = new TrustedIssuersBase(null)
            {
                { "i1", new TrustedIssuerBase("i1", null, (System.Security.Cryptography.X509Certificates.X509Certificate2)null, null, new Uri("https://auth.test/a")) },
                { "i2", new TrustedIssuerBase("i2", null, (System.Security.Cryptography.X509Certificates.X509Certificate2)null, null, new Uri("https://auth.test/b")) },
            };
            var services = new TokenServicesBase(new Dictionary<string, ITokenService> { { "svc", new Service(issuers) } }, null);
            consumer.TokenManager = new TokenManagerBase(services);
            var routeData = new RouteData();
            if (withServiceId) routeData.DataTokens["TokenServiceId"] = "svc";
            routeData.DataTokens["ReqTokenTemplate"] = "tmpl";
            routeData.DataTokens["ServiceRootHint"] = "Store/auth";
            var controllerContext = new ControllerContext(http, routeData, consumer);
            return new ActionExecutingContext(controllerContext, new ReflectedActionDescriptor(typeof(Consumer).GetMethod("Dispose", Type.EmptyTypes), "a", new ReflectedControllerDescriptor(typeof(Consumer))), new Dictionary<string, object>());
        }

        // Without an ObneZo header the filter challenges: 401 and a WWW-Authenticate naming the
        // service, template, reason, every issuer location and the service root.
        [Fact]
        public void ClaimsAuthRequired_WithoutToken_Challenges()
        {
            var http = new Context();
            http.Req.Values["Authorization"] = "Basic abc";
            var context = Executing(http, new Consumer());
            new ClaimsAuthRequiredAttribute().OnActionExecuting(context);

            var challenge = Assert.IsType<IssueChallengeActionResult>(context.Result);
            Assert.Equal(ClaimsAuthRequiredAttribute.NoTokenReason, challenge.Reason);
            challenge.ExecuteResult(context);
            Assert.Equal(401, http.Resp.StatusCode);
            Assert.Equal("ObneZo realm=\"svc\", reqtokentemplate=\"tmpl\", reason=\"notoken\", locations=\"https://auth.test/a|https://auth.test/b\", serviceroot-hint=\"https://ds.test/Obrotro/Store/auth\"",
                http.Resp.Values["WWW-Authenticate"]);
        }

        // The first ObneZo token of the header is read; the principal goes to the controller and
        // the request items once the required claim types hold (any, or all when asked).
        [Fact]
        public void ClaimsAuthRequired_ValidToken_SetsPrincipalWhenClaimsHold()
        {
            var http = new Context();
            http.Req.Values["Authorization"] = "Basic x, ObneZo good, ObneZo other";
            var consumer = new Consumer();
            var context = Executing(http, consumer);
            new ClaimsAuthRequiredAttribute("a", "b").OnActionExecuting(context);
            Assert.Null(context.Result);
            Assert.Equal("user", consumer.ClaimsPrincipal.Name);
            Assert.Same(consumer.ClaimsPrincipal, http.Items[ClaimsAuthRequiredAttribute.ClaimsPrincipalItemName]);
            Assert.Equal("svc", consumer.TokenService.Id);

            context = Executing(new Context { Req = { Values = { { "Authorization", "ObneZo good" } } } }, new Consumer());
            new ClaimsAuthRequiredAttribute("a", "b") { RequireAllClaimTypes = true }.OnActionExecuting(context);
            Assert.Equal(ClaimsAuthRequiredAttribute.WrongClaims, Assert.IsType<IssueChallengeActionResult>(context.Result).Reason);
        }

        // Token failures become challenges with their reason; a missing token service id in the
        // route is a configuration fault answered with 500.
        [Fact]
        public void ClaimsAuthRequired_RejectedTokens()
        {
            foreach (var pair in new[] { Tuple.Create("expired", "expired"), Tuple.Create("junk", "invalidtoken"), Tuple.Create("", "invalidtoken") })
            {
                var context = Executing(new Context { Req = { Values = { { "Authorization", "ObneZo " + pair.Item1 } } } }, new Consumer());
                new ClaimsAuthRequiredAttribute().OnActionExecuting(context);
                Assert.Equal(pair.Item2, Assert.IsType<IssueChallengeActionResult>(context.Result).Reason);
            }

            var http = new Context { Req = { Values = { { "Authorization", "ObneZo good" } } } };
            var noId = Executing(http, new Consumer(), withServiceId: false);
            new ClaimsAuthRequiredAttribute().OnActionExecuting(noId);
            Assert.IsType<NotPossibleToAuthenticateActionResult>(noId.Result).ExecuteResult(noId);
            Assert.Equal(500, http.Resp.StatusCode);
        }

        // Credential failures thrown by the action are turned into handled challenges; other
        // exceptions are left to MVC.
        [Fact]
        public void ClaimsAuthRequired_ActionExceptions()
        {
            var executing = Executing(new Context(), new Consumer());
            var executed = new ActionExecutedContext(executing, executing.ActionDescriptor, false, new BadPasswordException());
            new ClaimsAuthRequiredAttribute().OnActionExecuted(executed);
            Assert.True(executed.ExceptionHandled);
            Assert.Equal(ClaimsAuthRequiredAttribute.BadPasswordReason, Assert.IsType<IssueChallengeActionResult>(executed.Result).Reason);

            executed = new ActionExecutedContext(executing, executing.ActionDescriptor, false, new InvalidOperationException());
            new ClaimsAuthRequiredAttribute().OnActionExecuted(executed);
            Assert.False(executed.ExceptionHandled);
        }

        private sealed class AnonymousAllowed : BaseAnonymousAuthenticationAttribute
        {
            protected override bool IsAnonymous() => true;
        }

        // An anonymous store gives a request without a user the anonymous principal (anonymous
        // SID, Everyone group); a user already set stays.
        [Fact]
        public void AnonymousAuthentication_SetsAnonymousPrincipal()
        {
            var consumer = new Consumer();
            new AnonymousAllowed().OnActionExecuting(Executing(new Context(), consumer));
            Assert.True(consumer.ClaimsPrincipal.IsAnonymous());
            var sid = consumer.ClaimsPrincipal.FirstSecurityIdentifierClaim();
            Assert.Equal(AnonymousClaimsPrincipalUtilities.GetAnonymousUserSid(), sid.User());
            Assert.Equal(new[] { "S-1-1-0" }, sid.Groups());

            var user = new ClaimsPrincipalBase(new IdentityBase("user", "ObneZo", true), new Claim[0]);
            consumer.ClaimsPrincipal = user;
            new AnonymousAllowed().OnActionExecuting(Executing(new Context(), consumer));
            Assert.Same(user, consumer.ClaimsPrincipal);
        }

        // The web application's session manager settings come from the store's section, which the
        // store configuration reads as its model. (The session manager filter itself doesn't load
        // under Mono: its token helper holds the SAML 2.0 handler that Mono's System.IdentityModel lacks.)
        [Fact]
        public void SessionManager_SettingsFromStoreSection()
        {
            string path = Path.Combine(Path.GetTempPath(), "obnezo-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='sessionManager' type='" + typeof(SessionManagerSection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><sessionManager certificateValidationMode='PeerTrust'><trustedIssuers>"
                + "<add name='sm' thumbprint='AB12' tenantId='t1' /><add name='sm2' thumbprint='CD34' /></trustedIssuers></sessionManager></obrotro.deliveryservices></configuration>");
            SessionManagerSettings settings;
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                settings = new SessionManagerConfigurationParser().CreateSessionManager();
                var section = (SessionManagerSection)ConfigurationUtil.GetSection(SessionManagerSection.DefaultSectionName);
                var model = (SmModel.SessionManagerSettings)section.Get();
                Assert.Equal("PeerTrust", model.CertificateValidationMode);
                Assert.Equal(new[] { "sm:AB12:t1", "sm2:CD34:" }, model.SessionManagerTrustedIssuers.Select(i => i.Name + ":" + i.Thumbprint + ":" + i.TenantId));

                model.SessionManagerTrustedIssuers.RemoveAt(0);
                model.SessionManagerTrustedIssuers.Add(new SmModel.SessionManagerTrustedIssuer("sm3") { Thumbprint = "EF56" });
                section.Set(new SmModel.SessionManagerSettings(null, model.SessionManagerTrustedIssuers));
                Assert.Equal(new[] { "CD34", "EF56" }, section.TrustedIssuers.Entries().Select(i => i.Thumbprint));
                Assert.Equal("ChainTrust", section.CertificateValidationMode);
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(path);
            }

            Assert.Equal("PeerTrust", settings.CertificateValidationMode);
            Assert.Equal(new[] { "AB12", "CD34" }, settings.TrustedIssuers.Select(i => i.Thumbprint));
            Assert.Equal("t1", settings.TrustedIssuers[0].TenantId);
            Assert.Equal("ChainTrust", new SessionManagerConfigurationParser().CreateSessionManager().CertificateValidationMode);
        }
    }
}
