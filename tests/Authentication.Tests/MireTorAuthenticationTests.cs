namespace Authentication.Tests.MireTor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;
    using CommonServiceLocator;
    using Obrotro.DeliveryServices.Authentication.MireTor.Controllers;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.ProtocolChoices.Interfaces;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Xunit;

    /// <summary>
    /// Part 015: the MireTor protocol's controller reissues the claims-authenticated caller's claims
    /// in a token of the protocol choices' issuing service for the requested service.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class MireTorAuthenticationTests : IDisposable
    {
        private readonly DictionaryLocator locator = new DictionaryLocator();

        public MireTorAuthenticationTests() => ServiceLocator.SetLocatorProvider(() => locator);

        public void Dispose() => ServiceLocator.SetLocatorProvider(null);


        private sealed class Manager : IProtocolChoicesManager
        {
            public ITokenService IssuingTokenService { get; } = new Service();
            public RequestTokenChoices GetProtocolChoices(RequestToken requestToken, string hostBaseUrl, HttpRequestBase request) => throw new NotSupportedException();
            public bool IsProtocolEnabled(string protocol) => protocol == "MireTor";
            public bool AnyProtocolsEnabled() => true;
        }

        // Tokens serialize as "service|lifetime|user|claim types".
        private sealed class Service : TokenServiceBase
        {
            public Service() : base("auth", "Auth", null, null, null, new ClaimsPrincipalFactoryBase())
            {
            }

            public override IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest) =>
                new Token(tokenRequest.ServiceId + "|" + tokenRequest.RequestedLifetime + "|" + principal.Name + "|" + string.Join(",", principal.Claims.Select(c => c.ClaimType)), principal);
        }

        private sealed class Token : TokenBase
        {
            private readonly string serialized;

            public Token(string serialized, IClaimsPrincipal principal)
                : base("auth", principal, DateTime.UtcNow, DateTime.UtcNow.AddHours(1), null, "", new RelyingPartyBase("store", null, null, null), new TrustedIssuerBase("auth", null, (X509Certificate2)null, null, null))
            {
                this.serialized = serialized;
            }

            public override bool IsValid() => true;
            public override string Serialize() => serialized;
        }

        private sealed class Factory : IClaimsFactory
        {
            public IEnumerable<Claim> BuildClaims(HttpContextBase httpContext, RequestToken requestToken, AuthenticationResult result, string issuer, string originalIssuer, IEnumerable<Claim> additionalClaims) => throw new NotSupportedException();

            public IEnumerable<Claim> ReissueClaims(HttpContextBase httpContext, string issuer, IClaimsPrincipal incomingClaimsPrincipal, IEnumerable<Claim> additionalClaims) =>
                incomingClaimsPrincipal.Claims.Concat(new[] { new Claim(null, "urn:reissued-by-" + issuer, "yes", "string", issuer, issuer, new Dictionary<string, string>()) });
        }

        // The caller's claims are reissued by the issuing service for the requested service, with
        // the requested lifetime in TimeSpan form; without a protocol manager the answer is 500.
        [Fact]
        public void Authenticate_ReissuesTheCallersClaimsForTheRequestedService()
        {
            locator.Services[typeof(IProtocolChoicesManager)] = new Manager();
            var controller = new MireTorAuthenticationController
            {
                ClaimsFactory = new Factory(),
                ClaimsPrincipal = new ClaimsPrincipalBase(new IdentityBase("alice", "ObneZo", true), new[] { new Claim(null, "urn:name", "alice", "string", "idp", "idp", new Dictionary<string, string>()) }),
                RequestToken = new RequestToken { ServiceId = "store", ServiceUrl = "https://store.example/", RequestedLifetime = "8:00" },
            };

            var result = Assert.IsType<XmlResult>(controller.Authenticate());
            Assert.Equal(HttpStatusCode.OK, result.StatusCode);
            Assert.Equal("store|08:00:00|alice|urn:name,urn:reissued-by-auth", ((RequestTokenResponse)result.Data).Token);

            locator.Services.Clear();
            Assert.Equal(HttpStatusCode.InternalServerError, Assert.IsType<HttpStatusActionResult>(controller.Authenticate()).StatusCode);
        }
    }
}
