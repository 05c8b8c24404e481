namespace Authentication.Tests.HttpBasic
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Mvc;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.HttpBasic.Attributes;
    using Obrotro.DeliveryServices.Authentication.HttpBasic.Controllers;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Xunit;

    /// <summary>
    /// Part 209: the HTTP Basic protocol's controller issues a token for the Windows logon that its
    /// authentication filter takes from IIS. Mono's WindowsIdentity has no SID (User throws), so the
    /// filter's last checks and the token itself need Windows.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class HttpBasicAuthenticationTests : IDisposable
    {
        private readonly DictionaryLocator locator = new DictionaryLocator();

        public HttpBasicAuthenticationTests() => ServiceLocator.SetLocatorProvider(() => locator);

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);


        private sealed class Manager : IProtocolChoicesManager
        {
            public ITokenService IssuingTokenService { get; set; }
            public RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request) => throw new NotSupportedException();
            public bool IsProtocolEnabled(string protocol) => protocol == HttpBasicController.AuthenticationProtocolName;
            public bool AnyProtocolsEnabled() => true;
        }

        private sealed class Service : TokenServiceBase
        {
            public Service() : base("auth", "Auth", null, null, null, new ClaimsPrincipalFactoryBase())
            {
            }

            public override IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest) => new Token(principal);
        }

        private sealed class Token : TokenBase
        {
            public Token(IClaimsPrincipal principal)
                : base("auth", principal, DateTime.UtcNow, DateTime.UtcNow.AddHours(1), null, "", new RelyingPartyBase("store", null, null, null), new TrustedIssuerBase("auth", null, (X509Certificate2)null, null, null))
            {
            }

            public override bool IsValid() => true;
            public override string Serialize() => Principal.Name;
        }

        private sealed class Factory : IClaimsFactory
        {
            public IEnumerable<Claim> BuildClaims(HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result, string issuer, string originalIssuer, IEnumerable<Claim> additionalClaims) =>
                new[] { new Claim(null, "urn:password", result.UserInfo.Password, "string", issuer, originalIssuer, new Dictionary<string, string>()) };

            public IEnumerable<Claim> ReissueClaims(HttpContextBase httpContext, string issuer, IClaimsPrincipal incomingClaimsPrincipal, IEnumerable<Claim> additionalClaims) => throw new NotSupportedException();
        }

        private sealed class Request : HttpRequestBase
        {
            public override NameValueCollection ServerVariables { get; } = new NameValueCollection();
        }

        private sealed class Context : HttpContextBase
        {
            public override HttpRequestBase Request { get; } = new Request();
            public override IPrincipal User { get; set; }
        }

        private sealed class Listener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) => Lines.Add(message);
            public override void WriteLine(string message) => Lines.Add(message);
        }

        // The issuing service must be there (500 otherwise); a success entry is logged, from the
        // resource's format, only at the Success logging level and before the token is built.
        [Fact]
        public void Authenticate_NeedsTheIssuingServiceAndLogsTheSuccessAtTheSuccessLevel()
        {
            var controller = new HttpBasicController
            {
                RequestUserIdentity = WindowsIdentity.GetCurrent(),
                UserCredential = new Credential("alice", "secret"),
                RequestToken = new RequestToken { ServiceId = "store", ServiceUrl = "https://store.example/" },
                ClaimsFactory = new Factory(),
            };
            Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<HttpStatusActionResult>(controller.Authenticate()).StatusCode);
            var manager = new Manager();
            locator.Services[typeof(IProtocolChoicesManager)] = manager;
            Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<HttpStatusActionResult>(controller.Authenticate()).StatusCode);

            manager.IssuingTokenService = new Service();
            var listener = new Listener();
            Trace.Listeners.Add(listener);
            try
            {
                foreach (var level in new[] { AuthenticationSettings.LogLevel.All, AuthenticationSettings.LogLevel.Success })
                {
                    locator.Services[typeof(AuthenticationSettings)] = new AuthenticationSettings { LoggingLevel = level };
                    var error = Record.Exception(() => controller.Authenticate());
                    // Windows issues the token; Mono stops at the identity's SID.
                    Assert.True(error == null || error is NotImplementedException, Convert.ToString(error));
                    var logged = listener.Lines.Where(l => l.Contains("[1030:1]")).Select(l => l.Substring(l.IndexOf("] ") + 2));
                    Assert.Equal(level == AuthenticationSettings.LogLevel.Success
                        ? new[] { "User " + WindowsIdentity.GetCurrent().Name + " was successfully authenticated by HTTP Basic authentication." }
                        : new string[0], logged);
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }

        // A controller that can't take the identity is a setup error (500); a missing, non-Windows
        // or unauthenticated user is refused (403), and nothing reaches the controller.
        [Fact]
        public void HttpBasicAuthRequired_RefusesWhatIsNoAuthenticatedWindowsLogon()
        {
            var token = WindowsIdentity.GetCurrent().Token;
            var cases = new (Controller, IPrincipal, HttpStatusCode)[]
            {
                (new EmptyController(), new WindowsPrincipal(WindowsIdentity.GetCurrent()), HttpStatusCode.InternalServerError),
                (new HttpBasicController(), null, HttpStatusCode.Forbidden),
                (new HttpBasicController(), new GenericPrincipal(new GenericIdentity("alice", "Basic"), null), HttpStatusCode.Forbidden),
                (new HttpBasicController(), new WindowsPrincipal(new WindowsIdentity(token, "Basic", WindowsAccountType.Normal, false)), HttpStatusCode.Forbidden),
            };

            foreach (var (controller, user, status) in cases)
            {
                var context = new Context { User = user };
                context.Request.ServerVariables["LOGON_USER"] = "alice";
                var filterContext = new ActionExecutingContext { Controller = controller, HttpContext = context };

                new HttpBasicAuthRequiredAttribute().OnActionExecuting(filterContext);

                Assert.Equal(status, Assert.IsType<HttpStatusActionResult>(filterContext.Result).StatusCode);
                Assert.Null((controller as HttpBasicController)?.UserCredential);
            }
        }

        private sealed class EmptyController : Controller
        {
        }
    }
}
