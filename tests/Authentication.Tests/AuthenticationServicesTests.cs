namespace Authentication.Tests.AuthenticationServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Routing;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.Services.BL.ProtocolChoices;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Abstractions;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
    using Obrotro.DeliveryServices.Authentication.Services.Controllers;
    using Obrotro.DeliveryServices.Authentication.Services.Controllers.Attributes;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Xunit;

    /// <summary>
    /// Part 024: the authentication service's controllers (token services, protocol choices, token
    /// validation, credential wallet monitor) over the managers the default startup module registers.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class AuthenticationServicesTests : IDisposable
    {
        private readonly Locator locator = new Locator();
        private readonly ITokenManager tokenManager = new TokenManagerBase(new TokenServicesBase(new Dictionary<string, ITokenService> { { "auth", new Service() } }, null));

        public AuthenticationServicesTests() => ServiceLocator.SetLocatorProvider(() => locator);

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);

        private sealed class Locator : ServiceLocatorImplBase
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
            protected override object DoGetInstance(Type serviceType, string key) => key == null ? Services[serviceType] : throw new KeyNotFoundException(key);
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => Services.Values.Where(serviceType.IsInstanceOfType);
        }

        private sealed class Request : HttpRequestBase
        {
            public Stream Body = new MemoryStream();
            public override Stream InputStream => Body;
            public override string ApplicationPath => "/Obrotro/auth";
            public override Uri Url => new Uri("http://internal/Obrotro/auth/Choices");
        }

        private sealed class Context : HttpContextBase
        {
            private readonly Hashtable items = new Hashtable();
            public readonly Request Req = new Request();
            public override HttpRequestBase Request => Req;
            public override IDictionary Items => items;
        }

        // Tokens serialize as "relying party|issuer|user".
        private sealed class Token : TokenBase
        {
            public Token(string rp, string issuer, string user, IRelyingParty relyingParty)
                : base("auth", new ClaimsPrincipalBase(new IdentityBase(user, "ObneZo", true), new Claim[0]), DateTime.UtcNow, DateTime.UtcNow.AddHours(1), null, "", relyingParty,
                      new TrustedIssuerBase(issuer, null, (X509Certificate2)null, null, null))
            {
                Serialized = rp + "|" + issuer + "|" + user;
            }

            private string Serialized { get; }
            public override bool IsValid() => true;
            public override string Serialize() => Serialized;
        }

        private sealed class Service : TokenServiceBase
        {
            public Service() : base("auth", "Auth", new RelyingPartiesBase(new Dictionary<string, IRelyingParty> { { "auth", Party("auth") }, { "store", Party("store") } }, null, TimeSpan.FromHours(1), TimeSpan.FromHours(8)), null, null, new ClaimsPrincipalFactoryBase())
            {
            }

            private static IRelyingParty Party(string id) => new RelyingPartyBase(id, null, null, null);

            public override RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest)
            {
                if (!RelyingParties.ContainsKey(tokenRequest.ServiceId)) throw new RelyingPartyNotFoundException(tokenRequest.ServiceId);
                return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(new Token(tokenRequest.ServiceId, Id, principal.Name, RelyingParties[tokenRequest.ServiceId]));
            }

            public override RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest) =>
                RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(Deserialize(refreshRequest.Token));

            public override IToken Deserialize(string tokenString)
            {
                var parts = tokenString.Split('|');
                return new Token(parts[0], parts[1], parts[2], RelyingParties[parts[0]]);
            }
        }

        private sealed class DestroyAction : IDestroyTokenAction
        {
            public readonly List<string> Destroyed = new List<string>();
            public bool DestroyToken(IToken token) { Destroyed.Add(token.Serialize()); return true; }
        }

        private static Context Post(string xml)
        {
            var http = new Context();
            http.Req.Body = new MemoryStream(Encoding.UTF8.GetBytes(xml));
            return http;
        }

        private ActionResult TokenServices(string contentType, string body)
        {
            var controller = new AuthServiceController { RequestContentType = contentType, AuthenticationToken = tokenManager.Services["auth"].Deserialize("auth|auth|alice") };
            controller.ControllerContext = new ControllerContext(Post(body), new RouteData(), controller);
            return controller.TokenServices();
        }

        private static string Message(string element, string ns, string inner) => "<" + element + " xmlns=\"" + ns + "\">" + inner + "</" + element + ">";

        // A request token gives the caller a token for the requested service; a service that is
        // no relying party is forbidden.
        [Fact]
        public void TokenServices_RequestToken_IssuesForRelyingParties()
        {
            locator.Services[typeof(ITokenServicesManager)] = new TokenServicesManagerFactoryBase(new TokenServicesSettingsBase { TokenServiceId = "auth" }, tokenManager).CreateTokenServicesManager();

            var result = Assert.IsType<XmlResult>(TokenServices("application/vnd.obrotro.requesttoken+xml",
                Message("requesttoken", RequestToken.Namespace, "<for-service>store</for-service><for-service-url>https://store.example/</for-service-url><reqlifetime>01:00:00</reqlifetime><token-template />")));
            Assert.Equal(HttpStatusCode.OK, result.StatusCode);
            Assert.Equal("store|auth|alice", ((RequestTokenResponse)result.Data).Token);

            var refused = Assert.IsType<HttpStatusActionResult>(TokenServices("application/vnd.obrotro.requesttoken+xml",
                Message("requesttoken", RequestToken.Namespace, "<for-service>other</for-service><for-service-url>https://store.example/</for-service-url><token-template />")));
            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            Assert.Equal("requested-relying-party-not-found", refused.Message);
        }

        // Only the service's own tokens are refreshed, and only those it issued are destroyed,
        // running the registered destroy token actions.
        [Fact]
        public void TokenServices_RefreshAndDestroy_KeepToTheServicesOwnTokens()
        {
            locator.Services[typeof(ITokenServicesManager)] = new TokenServicesManagerFactoryBase(new TokenServicesSettingsBase { TokenServiceId = "auth" }, tokenManager).CreateTokenServicesManager();
            var action = new DestroyAction();
            locator.Services[typeof(IDestroyTokenAction)] = action;

            var refreshed = Assert.IsType<XmlResult>(TokenServices("application/vnd.obrotro.refreshtoken+xml", Message("refreshtoken", RefreshToken.Namespace, "<token>auth|auth|alice</token>")));
            Assert.Equal(HttpStatusCode.OK, refreshed.StatusCode);
            var forStore = Assert.IsType<HttpStatusActionResult>(TokenServices("application/vnd.obrotro.refreshtoken+xml", Message("refreshtoken", RefreshToken.Namespace, "<token>store|auth|alice</token>")));
            Assert.Equal("not-for-this-service", forStore.Message);

            Assert.Equal(HttpStatusCode.OK, Assert.IsType<XmlResult>(TokenServices("application/vnd.obrotro.destroytoken+xml", Message("destroytoken", DestroyToken.Namespace, "<token>store|auth|alice</token>"))).StatusCode);
            Assert.Equal(new[] { "store|auth|alice" }, action.Destroyed);
            var foreign = Assert.IsType<HttpStatusActionResult>(TokenServices("application/vnd.obrotro.destroytoken+xml", Message("destroytoken", DestroyToken.Namespace, "<token>store|idp|alice</token>")));
            Assert.Equal(HttpStatusCode.Forbidden, foreign.StatusCode);
            Assert.Single(action.Destroyed);
        }

        // The enabled protocols are offered to each relying party as absolute urls under the
        // caller's host and the application path; a protocol whose request filter can't be made is hidden.
        [Fact]
        public void Protocols_Choices_OffersEnabledProtocolsThatPassTheirFilters()
        {
            var settings = new ProtocolChoicesSettingsBase
            {
                IssuingTokenServiceId = "auth",
                ProtocolChoices = new Dictionary<string, IProtocolChoiceSettings>
                {
                    { "ExplicitForms", new ProtocolChoiceSettingsBase { RelativeUrl = "ExplicitAuth/Login", IsEnabled = true } },
                    { "HttpBasic", new ProtocolChoiceSettingsBase { RelativeUrl = "HttpBasicAuth/Auth", IsEnabled = true, Properties = new Dictionary<string, string> { { "requestFilter", "missing" } } } },
                    { "Certificate", new ProtocolChoiceSettingsBase { RelativeUrl = "CertificateAuth/Login", IsEnabled = false } },
                }
            };
            var manager = new ProtocolChoicesManagerFactoryBase(settings, tokenManager).CreateProtocolChoicesManager();
            Assert.True(manager.IsProtocolEnabled("HttpBasic"));
            Assert.False(manager.IsProtocolEnabled("Certificate"));
            locator.Services[typeof(IProtocolChoicesManager)] = manager;

            var controller = new ProtocolsController { HostBaseUrlAccessor = () => "https://ds.example:8443/ignored" };
            controller.ControllerContext = new ControllerContext(new Context(), new RouteData(), controller);
            var result = Assert.IsType<XmlResult>(controller.Choices(new RequestToken { ServiceId = "store" }));

            Assert.Equal(HttpStatusCode.MultipleChoices, result.StatusCode);
            var choice = Assert.Single(((RequestTokenChoices)result.Data).Choices);
            Assert.Equal("ExplicitForms", choice.Protocol);
            Assert.Equal("https://ds.example:8443/Obrotro/auth/ExplicitAuth/Login", choice.Location);
            Assert.Empty(((RequestTokenChoices)Assert.IsType<XmlResult>(controller.Choices(new RequestToken { ServiceId = "other" })).Data).Choices);
        }

        // The route's token validation service checks the token with its verifying service and
        // answers with the allowed claims only; an unknown service id is not found.
        [Fact]
        public void TokenValidation_AnswersTheAllowedClaims()
        {
            var settings = new TokenValidationManagerSettingsBase
            {
                ValidationServices = new Dictionary<string, ITokenValidationServiceSettings>
                {
                    { "tv", new TokenValidationServiceSettingsBase { Id = "tv", VerifyingTokenServiceId = "auth", AllowedClaimTypes = new List<string> { "urn:name" } } }
                }
            };
            locator.Services[typeof(ITokenValidationManager)] = new TokenValidationManagerFactoryBase(settings, null, tokenManager).CreateTokenValidationManager();

            ActionExecutingContext Executing(TokenValidationController c, string id)
            {
                var routeData = new RouteData();
                routeData.Values["tokenValidationServiceId"] = id;
                var context = new ControllerContext(new Context(), routeData, c);
                c.ControllerContext = context;
                return new ActionExecutingContext(context, new ReflectedActionDescriptor(typeof(TokenValidationController).GetMethod("TokenValidation"), "TokenValidation", new ReflectedControllerDescriptor(typeof(TokenValidationController))), new Dictionary<string, object>());
            }

            var controller = new TokenValidationController();
            var executing = Executing(controller, "tv");
            new TokenValidationServiceAttribute().OnActionExecuting(executing);
            Assert.Null(executing.Result);
            Assert.Equal("auth", controller.TokenService.Id);

            var props = new Dictionary<string, string>();
            controller.ClaimsPrincipal = new ClaimsPrincipalBase(new IdentityBase("alice", "ObneZo", true),
                new[] { new Claim(null, "urn:name", "alice", "string", "auth", "auth", props), new Claim(null, "urn:email", "alice@example.test", "string", "auth", "auth", props) });
            var xml = Assert.IsType<PreSerializedXmlActionResult>(controller.TokenValidation()).Content;
            Assert.Contains("urn:name", xml);
            Assert.DoesNotContain("urn:email", xml);

            var unknown = Executing(new TokenValidationController(), "nope");
            new TokenValidationServiceAttribute().OnActionExecuting(unknown);
            Assert.Equal(HttpStatusCode.NotFound, Assert.IsType<HttpStatusActionResult>(unknown.Result).StatusCode);
        }

        private sealed class Wallet : ICredentialWalletMonitoring
        {
            public long? Count;
            public long NumberOfEntries => Count ?? throw new InvalidOperationException();
        }

        // The monitor answers "<UTC time> <entries> <elapsed>"; a failing wallet reads -1.
        [Fact]
        public void ServiceMonitor_CredentialWalletMonitor_ReportsEntries()
        {
            var wallet = new Wallet { Count = 42 };
            locator.Services[typeof(ICredentialWalletMonitoring)] = wallet;
            var content = Assert.IsType<ContentResult>(new ServiceMonitorController().CredentialWalletMonitor()).Content.Split(' ');
            Assert.Equal("42", content[1]);

            wallet.Count = null;
            Assert.Equal("-1", ((ContentResult)new ServiceMonitorController().CredentialWalletMonitor()).Content.Split(' ')[1]);
        }
    }
}
