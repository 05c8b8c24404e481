namespace Authentication.Tests.CertificateProtocol
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.Mvc;
    using System.Web.Routing;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.Certificate.Controllers;
    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Authentication.Configuration;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Xunit;

    /// <summary>
    /// Part 308: the certificate protocol's controller signs on the holder of the request's client
    /// certificate through the Kerberos authenticator (Windows' S4U logon, handed in here) and issues
    /// a token that never outlives the certificate.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class CertificateAuthenticationTests : IDisposable
    {
        private readonly Locator locator = new Locator();
        private readonly Authenticator authenticator = new Authenticator();
        private readonly Service service = new Service();
        private readonly Listener listener = new Listener();

        public CertificateAuthenticationTests()
        {
            ServiceLocator.SetLocatorProvider(() => locator);
            locator.Services[typeof(IKerberosAuthenticator)] = authenticator;
            locator.Services[typeof(IProtocolChoicesManager)] = new Manager { IssuingTokenService = service };
            Trace.Listeners.Add(listener);
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(listener);
            ServiceLocator.SetLocatorProvider(null);
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
            protected override object DoGetInstance(Type serviceType, string key) => Services.TryGetValue(serviceType, out var s) ? s : throw new KeyNotFoundException(serviceType.Name);
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => Services.Values.Where(serviceType.IsInstanceOfType);
        }

        private sealed class Manager : IProtocolChoicesManager
        {
            public ITokenService IssuingTokenService { get; set; }
            public RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request) => throw new NotSupportedException();
            public bool IsProtocolEnabled(string protocol) => true;
            public bool AnyProtocolsEnabled() => true;
        }

        private sealed class Authenticator : IKerberosAuthenticator
        {
            public AuthenticationResult Result;
            public AuthenticationResult Authenticate(string userPrincipalName, string clientRealm = null) => throw new NotSupportedException();
            public AuthenticationResult Authenticate(X509Certificate2 userCertificate, string domainHint = null, string accountName = null) => throw new NotSupportedException();
            public AuthenticationResult Authenticate(HttpClientCertificate userCertificate, string domainHint = null, string accountName = null) => Result;
        }

        private sealed class Service : TokenServiceBase
        {
            public RequestToken Requested;
            public IClaimsPrincipal Principal;

            public Service() : base("auth", "Auth", null, null, null, new ClaimsPrincipalFactoryBase())
            {
            }

            public override IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest)
            {
                Principal = principal;
                Requested = tokenRequest;
                return new Token(principal);
            }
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
            public IEnumerable<Claim> BuildClaims(HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result, string issuer, string originalIssuer, IEnumerable<Claim> additionalClaims) => additionalClaims;
            public IEnumerable<Claim> ReissueClaims(HttpContextBase httpContext, string issuer, IClaimsPrincipal incomingClaimsPrincipal, IEnumerable<Claim> additionalClaims) => throw new NotSupportedException();
        }

        // The web server's view of a TLS request with a client certificate valid for two more hours.
        private sealed class WorkerRequest : SimpleWorkerRequest
        {
            public WorkerRequest() : base("/", Path.GetTempPath(), "Authenticate", "", TextWriter.Null) { }
            public override bool IsSecure() => true;
            public override byte[] GetClientCertificate() => new byte[] { 1, 2, 3 };
            public override DateTime GetClientCertificateValidUntil() => DateTime.Now.AddHours(2);
            public override string GetServerVariable(string name) => name == "CERT_FLAGS" ? "1" : name == "CERT_SUBJECT" ? "CN=alice" : null;
        }

        private sealed class Request : HttpRequestBase
        {
            public HttpClientCertificate Certificate = new HttpContext(new WorkerRequest()).Request.ClientCertificate;
            public override HttpClientCertificate ClientCertificate => Certificate;
            public override string[] UserLanguages => new[] { "de-DE", "en" };
        }

        private sealed class Context : HttpContextBase
        {
            public readonly Request Req = new Request();
            public readonly HttpResponseBase Resp = new HttpResponseWrapper(new HttpResponse(TextWriter.Null));
            public override HttpRequestBase Request => Req;
            public override HttpResponseBase Response => Resp;
        }

        private sealed class Listener : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) => Lines.Add(message);
            public override void WriteLine(string message) => Lines.Add(message);
            public string[] Logged(string code) => Lines.Where(l => l.Contains(code)).Select(l => l.Substring(l.IndexOf("] ") + 2)).ToArray();
        }

        private CertificateAuthenticationController Controller(Context context)
        {
            var controller = new CertificateAuthenticationController
            {
                RequestToken = new RequestToken { ServiceId = "store", ServiceUrl = "https://store.example/", RequestedLifetime = "08:00:00", RequestTokenTemplate = "" },
                ClaimsFactory = new Factory(),
            };
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            return controller;
        }

        private static AuthenticationResult Success() =>
            new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Success, UserInfo = UserInfo.Parse(@"EXAMPLE\alice") };

        // A signed-on certificate holder gets a token for the store, with the certificate claim and
        // a lifetime cut to what is left of the certificate; at the Success level it is logged.
        [Fact]
        public void Authenticate_IssuesATokenThatEndsWithTheCertificate()
        {
            authenticator.Result = Success();
            locator.Services[typeof(AuthenticationSettings)] = new AuthenticationSettings { LoggingLevel = AuthenticationSettings.LogLevel.Success };
            var controller = Controller(new Context());

            var result = Assert.IsType<XmlResult>(controller.Authenticate());

            Assert.Equal("application/vnd.obrotro.requesttokenresponse+xml", result.ContentType);
            Assert.Equal("store", ((RequestTokenResponse)result.Data).ServiceId);
            Assert.Equal(@"EXAMPLE\alice", ((RequestTokenResponse)result.Data).Token);
            Assert.Equal("store", service.Requested.ServiceId);
            var lifetime = TimeSpan.Parse(service.Requested.RequestedLifetime);
            Assert.InRange(lifetime, TimeSpan.FromHours(2) - TimeSpan.FromMinutes(1), TimeSpan.FromHours(2));
            var claim = service.Principal.Claims.Single(c => c.ClaimType == HasClientCertificateClaim.ClaimTypeName);
            Assert.Equal(bool.TrueString, claim.Value);
            Assert.Equal(new[] { @"Authentication for username EXAMPLE\alice succeeded." }, listener.Logged("[1020:1]"));
        }

        // No issuing service gives 500, no client certificate 403 with its fixed reason; a refused
        // logon is 403 with the authenticator's localized reason, URL-encoded in the failure header.
        [Fact]
        public void Authenticate_RefusesWithoutServiceOrCertificateAndReportsAFailedLogon()
        {
            var context = new Context();
            ((Manager)locator.Services[typeof(IProtocolChoicesManager)]).IssuingTokenService = null;
            Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<HttpStatusActionResult>(Controller(context).Authenticate()).StatusCode);

            ((Manager)locator.Services[typeof(IProtocolChoicesManager)]).IssuingTokenService = service;
            context.Req.Certificate = null;
            var missing = Assert.IsType<HttpStatusActionResult>(Controller(context).Authenticate());
            Assert.Equal(HttpStatusCode.Forbidden, missing.StatusCode);
            Assert.Equal(CertificateAuthenticationController.NoClientCertificateReason, missing.ErrorReason);

            context = new Context();
            authenticator.Result = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedAccountDisabled };
            var controller = Controller(context);
            var refused = Assert.IsType<CertificateForbiddenActionResult>(controller.Authenticate());
            Assert.Equal(KerberosAuthenticator.GetLocalizedError(AuthenticationStatus.FailedAccountDisabled, new CultureInfo("de-DE")), refused.AuthenticationFailureReason);
            Assert.StartsWith("FailedAccountDisabled:", refused.AuthenticationFailureReason);
            Assert.Null(service.Requested);

            refused.ExecuteResult(controller.ControllerContext);
            Assert.Equal(403, context.Response.StatusCode);
            Assert.Equal(HttpUtility.UrlEncode(refused.AuthenticationFailureReason), context.Response.Headers[KerberosAuthenticator.AuthenticationFailureHeaderName]);
        }

        // Past None, a failed logon is audited with the certificate's subject; a successful one is
        // never audited as failed.
        [Fact]
        public void Authenticate_AuditsFailuresWithTheSubjectAndNeverASuccessAsFailed()
        {
            foreach (var level in new[] { AuthenticationSettings.LogLevel.None, AuthenticationSettings.LogLevel.Failures, AuthenticationSettings.LogLevel.All })
            {
                locator.Services[typeof(AuthenticationSettings)] = new AuthenticationSettings { LoggingLevel = level };
                authenticator.Result = Success();
                Controller(new Context()).Authenticate();
                authenticator.Result = new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed };
                Controller(new Context()).Authenticate();
            }

            Assert.Empty(listener.Logged("[1020:1]"));
            Assert.Equal(Enumerable.Repeat("Authentication for certificate subject CN=alice failed with status Failed.", 2), listener.Logged("[1020:2]"));
        }
    }
}
